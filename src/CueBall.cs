/*
 * Aims, previews and plays the cue ball's shot. While Fire1 is held, Update rotates direction by
 * the smoothed turn of the pointer around the ball and redraws the helper lines from a sphere
 * cast. On release it broadcasts CUE_DIRECTION_CHANGED. A POWER_CONTROL event reaches HitPowered,
 * which hides the lines and calls Push to set linear and angular velocity. Until the first Push
 * after Reset, direction, spin and power that come close to the values from SetNeededPushValues
 * snap to them exactly. OnDestroy removes the listeners that ExtraAwake adds.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Vectrosity;

public class CueBall : Ball {

	/// <summary>
	/// Layer mask used by every sphere cast that predicts what the cue ball will hit.
	/// </summary>
	private const int COLLISION_LAYERS_MASK = 26112;
	private const float MAX_ANGULAR_VELOCITY = 150;
	private const float MAX_VELOCITY = 900;
	/// <summary>
	/// Power 0..1 maps linearly onto speeds from 40 to 900.
	/// </summary>
	private const float MIN_VELOCITY = 40;

	public Material HelperLinesMaterial;
	public Texture2D HelperLinesTexture;
	public Texture2D DirPowerupLineTexture;
	public Texture2D EndCapTexture;

	/// <summary>
	/// Snapping to the needed values applies only while this is true. Push clears it and Reset sets
	/// it again.
	/// </summary>
	bool firstHit = true;

	bool inputTrack = false;
	VectorLine cueHelperLine, ballHelperLine, circleHelperLine, directionHelperLine;
	float radius;

	private Vector2 spinVector;
	private int numberOfHits;
	private Vector3 direction;

	Vector3 smoothVelocity;
	float smoothTime;

	/// <summary>
	/// currentInputVector is the smoothed pointer offset from the ball, and targetInputVector is
	/// the latest raw offset.
	/// </summary>
	private Vector3 currentInputVector;
	private Vector3 targetInputVector;

	private Vector3 neededDirection;
	private Vector3 neededSpin;
	private float neededPower;

	private RectTransform canvasRect;

	private bool interactionAllowed;

	/// <summary>
	/// Static, so the "Arrow" end cap is registered once for all instances. The direction line in
	/// InitHelperLines depends on it.
	/// </summary>
	private static bool initialized = false;

	protected override void ExtraAwake () {
		GlobalEventManager.AddListener<int>(GlobalEvent.GAME_HITS_UPDATED, NumberOfHitsChanged);
		GlobalEventManager.AddListener<float>(GlobalEvent.POWER_CONTROL, HitPowered);
		GlobalEventManager.AddListener<Vector2>(GlobalEvent.SPIN_VECTOR_UPDATED, UpdateSpinVector);
		GlobalEventManager.AddListener<int>(GlobalEvent.PLAYING_STATUS_CHANGED, OnPlayingStatusChanged);
		GlobalEventManager.AddListener<int>(GlobalEvent.HELP_STATUS_CHANGED, OnHelpStatusChanged);
	}

	void Start () {
		// Half the x scale minus 0.01, used as the sphere-cast radius and the helper circle
		// radius.
		radius = transform.localScale.x / 2 - 0.01f;

		direction = transform.forward;
		spinVector = Vector3.zero;

		if (!initialized) 
		{
			VectorLine.SetEndCap ("Arrow", EndCap.Back, 0, 0, 1, 2, DirPowerupLineTexture, EndCapTexture);
			initialized = true;
		}

		InitHelperLines ();

		VectorLine.canvas.gameObject.SetActive (true);
		VectorLine.canvas.renderMode = RenderMode.ScreenSpaceCamera;
		VectorLine.canvas.sortingOrder = 0;
		VectorLine.canvas.planeDistance = 50;
		VectorLine.canvas.worldCamera = Camera.main;

		canvasRect = VectorLine.canvas.GetComponent<RectTransform>();

		DrawHelperLines ();
	}

	void Update () {
		// Release ends tracking and reports the final direction, plus whether it lies within 0.7°
		// of the needed one on the first hit.
		if (inputTrack && Input.GetButtonUp ("Fire1")) {
			inputTrack = false;
			GlobalEventManager.Broadcast<Vector3, bool>(GlobalEvent.CUE_DIRECTION_CHANGED, direction, IsDirectionCloseToNeeded(direction));
		}

		if (inputTrack) {
			// Projects the pointer onto the plane at the ball's height and takes its offset from
			// the ball.
			Vector3 v = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			v.y = transform.position.y;
			Vector3 newInputVector = v - transform.position;

			float oldTargetAngle = Vector3.Angle (newInputVector, targetInputVector);
			targetInputVector = newInputVector;
			// Turns under 0.1° only resync the smoothed vector and leave the aim unchanged.
			if (oldTargetAngle < 0.1f) {
				currentInputVector = newInputVector;
			} else {
				Vector3 currentLeft = Vector3.Cross(Vector3.up, currentInputVector);
				// The sign of the dot product with Cross(up, current) makes the rotation about y
				// turn the same way as the pointer moved.
				float turnSign = Mathf.Sign(Vector3.Dot(targetInputVector, currentLeft));

				// Direction is rotated by the smoothed step, not set from the pointer, so the aim
				// keeps its offset from the pointer and turns gradually.
				Vector3 nextV = Vector3.SmoothDamp (currentInputVector, targetInputVector, ref smoothVelocity, smoothTime);

				float turnAngle = Vector3.Angle(nextV, currentInputVector);

				float signedTurnAngle = turnSign * turnAngle;

				currentInputVector = nextV;
				direction = Quaternion.Euler(0f, signedTurnAngle, 0f) * direction;

				DrawHelperLines ();
			}
		} else if (interactionAllowed && Input.GetButtonDown ("Fire1")) {
			// Presses over UI, by mouse or by any touch, do not start aiming.
			if (EventSystem.current.IsPointerOverGameObject ())
				return;

			foreach (Touch touch in Input.touches) {
				if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
					return;
			}

			Vector3 v = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			v.y = transform.position.y;

			currentInputVector = v - transform.position;
			targetInputVector = currentInputVector;
			inputTrack = true;
			// Farther pointers smooth more slowly. A 12-unit offset gives 0.2, clamped to 0.3; 30
			// gives 0.5; 60 and above give 0.8.
			smoothTime = Mathf.Clamp (currentInputVector.magnitude / 60, 0.3f, 0.8f);
		}
	}

	/// <summary>
	/// Stores the normalized target direction and broadcasts the needed power so the power control
	/// can check it.
	/// </summary>
	public void SetNeededPushValues(Vector3 direction, Vector3 spin, float power) {
		this.neededDirection = direction.normalized;
		this.neededSpin = spin;
		this.neededPower = power;

		GlobalEventManager.Broadcast<float>(GlobalEvent.NEEDED_POWER_VALUE, power);
	}

	public void Reset ()
	{
		firstHit = true;
	}

	private void NumberOfHitsChanged(int noh) {
		numberOfHits = noh;
	}

	private void DrawHelperLines()
	{
		RaycastHit hit;
		// When nothing is hit, the lines keep their previous points.
		if (!Physics.SphereCast (transform.position, radius, direction, out hit, Mathf.Infinity, COLLISION_LAYERS_MASK))
			return;

		// Position of the cue ball centre at the moment of contact.
		Vector3 collisionPosition = transform.position + direction.normalized * hit.distance;

		Vector3 worldPosition = collisionPosition + Camera.main.transform.position;

		Vector2 pos = (Vector2) Camera.main.WorldToViewportPoint (worldPosition);

		// Viewport 0..1 is recentred and scaled to the canvas. Viewport x 0.75 on an 800-wide
		// canvas anchors the circle at 200.
		circleHelperLine.rectTransform.anchoredPosition = new Vector2((pos.x - .5f) * canvasRect.sizeDelta.x, (pos.y - .5f) * canvasRect.sizeDelta.y);
	
		cueHelperLine.points3 [0] = transform.position;
		cueHelperLine.points3 [1] = collisionPosition;

		// Head-on contact gives 0, and more glancing contact gives larger values up to a cap of
		// 80. An angle of 120° between normal and direction gives 60.
		float hitAngle = Mathf.Min(180 - Vector3.Angle(hit.normal, direction), 80);

		float dtp = Vector3.Dot (direction, hit.normal.normalized);
		Vector3 directionParallel = dtp * hit.normal;
		// Splits the aim into its part along the contact normal and its tangential remainder.
		Vector3 tangent = direction - directionParallel;

		float bounciness = hit.collider.material.bounciness;
		float bouncePart = 0;

		// Without a rigidbody, the normal part is reversed and scaled by bounciness plus both
		// frictions minus 0.05. Against a ball it uses (m1 − e·m2)/(m1+m2): equal masses with an
		// adjusted e of 0.8 give 0.1.
		if (hit.collider.attachedRigidbody == null) {
			bounciness += hit.collider.material.dynamicFriction + hit.collider.material.staticFriction - 0.05f;
			bouncePart = -bounciness;
		} else {
			bounciness -= hit.collider.material.dynamicFriction;
			bouncePart = (rigidBody.mass - bounciness * hit.collider.attachedRigidbody.mass) / (rigidBody.mass + hit.collider.attachedRigidbody.mass);
		}

		Vector3 newDirection = tangent + directionParallel * bouncePart;

		// The deflected segment is hitAngle/3 long, so a head-on hit gives zero and the 80 cap
		// gives about 26.7.
		cueHelperLine.points3 [2] = collisionPosition + newDirection.normalized * hitAngle / 3;

		if (hit.collider.gameObject.CompareTag (BALL_NAME_TAG))
		{
			ballHelperLine.points3 [0] = hit.collider.transform.position;
			// The object-ball line runs along −normal for (90 − hitAngle)/3: 30 head-on and about
			// 3.3 at the cap.
			ballHelperLine.points3 [1] = hit.collider.transform.position - hit.normal * (90 - hitAngle) / 3;
		}
		else
		{
			// For non-ball hits the object-ball line collapses to a single point.
			ballHelperLine.points3 [0] = Vector3.zero;
			ballHelperLine.points3 [1] = Vector3.zero;
		}

		// draw line
		cueHelperLine.Draw ();
		ballHelperLine.Draw ();
	}

	private void InitHelperLines()
	{
		Vector3 canvasPosition = Camera.main.WorldToScreenPoint (new Vector3(radius, 0, radius));
		// Line width comes from the screen x of world point (radius,0,radius), divided by radius
		// and by 11.
		float width = canvasPosition.x / radius / 11;

		// init cue helper lines
		List<Vector3> lines = new List<Vector3>(3);
		cueHelperLine = new VectorLine("CueHelperLine", lines, HelperLinesTexture, width, LineType.Continuous, Joins.Weld);
		cueHelperLine.material = HelperLinesMaterial;
		cueHelperLine.textureScale = 1;

		// init ball helper lines
		lines = new List<Vector3>(2);
		ballHelperLine = new VectorLine("BallHelperLine", lines, HelperLinesTexture, width, LineType.Continuous, Joins.None);
		ballHelperLine.material = HelperLinesMaterial;
		ballHelperLine.textureScale = 1;

		// init helper circle
		lines = new List<Vector3>(20);
		circleHelperLine = new VectorLine("CircleHelperLine", lines, HelperLinesTexture, width / 2, LineType.Continuous, Joins.Weld);
		// The circle is built at the origin and moved via anchoredPosition in DrawHelperLines.
		circleHelperLine.MakeCircle (Vector3.zero, Vector3.up, radius);
		circleHelperLine.material = HelperLinesMaterial;
		circleHelperLine.textureScale = 1;

		circleHelperLine.Draw ();

		// init direction help line
		lines = new List<Vector3>(20);
		directionHelperLine = new VectorLine("DirectionHelpLine", lines, width, LineType.Continuous, Joins.None);
		directionHelperLine.endCap = "Arrow";

		directionHelperLine.Draw ();
	}

	private void OnPlayingStatusChanged(int status) {
		// Shows the canvas hidden by HitPowered again and redraws the lines for the new aim.
		if (status == LevelGameObject.PLAYING_STATUS_WAITING_PLAYER) {
			VectorLine.canvas.gameObject.SetActive (true);
			DrawHelperLines ();
		}

		// A later help-status event can overwrite this value.
		interactionAllowed = status <= LevelGameObject.PLAYING_STATUS_WAITING_PLAYER;
	}

	private void OnHelpStatusChanged(int status) {
		interactionAllowed = status == LevelHudBehavior.HELP_STATUS_SET_DIRECTION;
	}

	private void HitPowered(float powerPercent) {
		// With no hits left, power input is ignored.
		if (numberOfHits == 0)
			return;

		// hide the helper lines while the shot is played
		VectorLine.canvas.gameObject.SetActive (false);

		Push (direction.normalized, spinVector, powerPercent);
	}

	private void UpdateSpinVector(Vector2 spin) {
		spinVector = spin;
	}

	public Vector3 GetCurrentDirection() {
		return direction.normalized;
	}

	public void Push(Vector3 direction, Vector3 spin, float powerPercent) {

		// On the first hit, power within 0.2 of the needed value snaps to it: 0.65 against 0.5
		// becomes 0.5.
		if (firstHit && ArePowersClose(powerPercent, neededPower)) {
			powerPercent = neededPower;
		}

		if (IsDirectionCloseToNeeded(direction)) {
			direction = neededDirection;
		}

		if (firstHit && AreSpinVectorsClose(spin, neededSpin)) {
			spin = neededSpin;
		}

		// Collapses the direction hint line so it disappears once the shot is played.
		directionHelperLine.points3 [0] = Vector3.zero;
		directionHelperLine.points3 [1] = Vector3.zero;
		directionHelperLine.drawEnd = 1;
		directionHelperLine.Draw ();

		firstHit = false;

		rigidBody = GetComponent<Rigidbody>();

		print ("Hit Actual    " + neededDirection.x + "," + neededDirection.z + "  spin:" + neededSpin.x + "," + neededSpin.y + "  power:" + neededPower);
		print ("Hit Info, Dir " + direction.x + "," + direction.z + "  spin:" + spin.x + "," + spin.y + "  power:" + powerPercent);

		// Power 0.5 gives 40 + 0.5·860 = 470.
		float velocity = MIN_VELOCITY + (powerPercent) * (MAX_VELOCITY - MIN_VELOCITY);

		rigidBody.velocity = direction * velocity;

		// Apply spin
		float spinAngVelocity = spin.magnitude * MAX_ANGULAR_VELOCITY;

		Vector3 angleVelocity = Vector3.zero;
		// spin.x spins about the vertical axis, and spin.y about the horizontal axis across the
		// shot. For direction (0,0,1), spin.y 1 gives angular (1,0,0).
		angleVelocity.y = -spin.x;

		Vector3 tempVector = direction * spin.y;
		angleVelocity.x = tempVector.z;
		angleVelocity.z = -tempVector.x;

		// The axis vector is scaled by the spin magnitude times 150.
		rigidBody.angularVelocity = angleVelocity * spinAngVelocity;

		GlobalEventManager.Broadcast<Transform, float, Vector3>(GlobalEvent.STICK_HIT_CUE_BALL, this.transform, rigidBody.velocity.sqrMagnitude, direction);
		GlobalEventManager.Broadcast<Vector3, Vector3, float>(GlobalEvent.HIT_USED, direction, spin, powerPercent);
	}

	private bool IsDirectionCloseToNeeded(Vector3 direction) {
		// Only counts as close while firstHit is true, so later shots never snap.
		return firstHit && Vector3.Angle (neededDirection, direction) < 0.7f;
	}

	public static bool ArePowersClose(float power1, float power2) {
		return Mathf.Abs (power1 - power2) < 0.2f;
	}

	public static bool AreSpinVectorsClose(Vector3 spin1, Vector3 spin2) {
		float angle = Vector3.Angle (spin1, spin2);

		// Both conditions must hold: under 3° apart and magnitudes within 0.02.
		if (angle < 3 && Mathf.Abs (spin1.magnitude - spin2.magnitude) < 0.02f)
			return true;

		return false;
	}

	public void ShowDirectionHelpLine() {
		RaycastHit hit;
		if (!Physics.SphereCast (transform.position, radius, neededDirection, out hit, Mathf.Infinity, COLLISION_LAYERS_MASK))
			return;
		
		directionHelperLine.points3 [0] = transform.position;
		// Splits the path into steps of about 5 units, capped by the available points. A distance
		// of 23 gives 5 steps of 4.6.
		int parts = (int)Mathf.Ceil(hit.distance / 5);
		parts = Mathf.Min (parts, directionHelperLine.points3.Count-1);
		float distPart = hit.distance / parts;		
		float startDist = distPart;
		for (int i = 1; i <= parts; i++) {
			directionHelperLine.points3 [i] = transform.position + neededDirection * startDist;
			startDist += distPart;
		}
		// Only the first parts+1 points are drawn.
		directionHelperLine.drawEnd = parts;
		directionHelperLine.Draw ();
	}

	/// <summary>
	/// Destroys the four lines and removes every listener added in ExtraAwake.
	/// </summary>
	void OnDestroy() {
		VectorLine.Destroy (ref cueHelperLine);
		VectorLine.Destroy (ref ballHelperLine);
		VectorLine.Destroy (ref circleHelperLine);
		VectorLine.Destroy (ref directionHelperLine);

		GlobalEventManager.RemoveListener<float> (GlobalEvent.POWER_CONTROL, HitPowered);
		GlobalEventManager.RemoveListener<Vector2> (GlobalEvent.SPIN_VECTOR_UPDATED, UpdateSpinVector);
		GlobalEventManager.RemoveListener<int>(GlobalEvent.GAME_HITS_UPDATED, NumberOfHitsChanged);
		GlobalEventManager.RemoveListener<int> (GlobalEvent.PLAYING_STATUS_CHANGED, OnPlayingStatusChanged);
		GlobalEventManager.RemoveListener<int> (GlobalEvent.HELP_STATUS_CHANGED, OnHelpStatusChanged);
	}
}
