/*
 * Turns each ball's physics motion into global events. FixedUpdate reports when speed crosses the
 * stopped threshold and when the ball drops too low. Collision callbacks gather contact bits in
 * collisionsQuality and broadcast impact events. BALL_STOPPED carries those bits, and Stop then
 * clears them. Entering any trigger, or falling below the Y limit, runs BallOutOfBounds, which
 * reports the fall and deactivates the ball.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ball : MonoBehaviour {

	/// <summary>
	/// Bit flags OR-ed into collisionsQuality, so a rail touch followed by a ball touch leaves 2|1
	/// = 3.
	/// </summary>
	public const int BALL_COLLISION_FLAG = 1;
	public const int RAIL_COLLISION_FLAG = 2;
	public const int CUE_RAIL_COLLISION_FLAG = 4;

	protected const string BALL_NAME_TAG = "Ball";
	protected const string RAIL_NAME_TAG = "Rail";
	protected const string CUE_BALL_NAME_TAG = "Cue";
	protected const string RACK_NAME_TAG = "Rack";
	protected const string STICK_NAME_TAG = "Stick";

	/// <summary>
	/// Speed at or below which the ball counts as stopped.
	/// </summary>
	private const float BALL_MOVE_THRESHOLD = 0.01f;
	private const float BALL_Y_THRESHOLD = -3f;

	public int BallNumber;

	/// <summary>
	/// Bitmask of the *_COLLISION_FLAG values gathered since the last Stop, sent with BALL_STOPPED.
	/// </summary>
	protected int collisionsQuality;
	protected bool ballMoving;
	protected Rigidbody rigidBody;

	/// <summary>
	/// Subclasses extend startup through ExtraAwake, which runs after rigidBody has been fetched.
	/// </summary>
	private void Awake() {
		collisionsQuality = 0;
		rigidBody = GetComponent<Rigidbody> ();

		ExtraAwake ();
	}

	protected virtual void ExtraAwake() {
	}

	private void FixedUpdate() 
	{
		// Detects if the ball velocity has changed, starts the move event or ends it
		Vector3 vel = rigidBody.velocity;
		
		// ballMoving makes each event fire once per transition rather than on every physics step.
		if (vel.magnitude > BALL_MOVE_THRESHOLD && !ballMoving) {
			ballMoving = true;
			GlobalEventManager.Broadcast<Ball>(GlobalEvent.BALL_MOVED, this);
		}
		
		if (vel.magnitude <= BALL_MOVE_THRESHOLD && ballMoving) {
			ballMoving = false;
			GlobalEventManager.Broadcast<Ball, bool, int>(GlobalEvent.BALL_STOPPED, this, false, collisionsQuality);
			// Clears leftover velocity and the flags only after they have been broadcast.
			Stop ();
		}

		// A ball falling out with no pocket sends a null hole to BallOutOfBounds.
		if (transform.position.y < BALL_Y_THRESHOLD) {
			BallOutOfBounds (null);
		}
	}

	private static Dictionary<string, int> bs;

	private void OnCollisionEnter(Collision collision)
	{
		// Ignores contacts once the ball has been deactivated by BallOutOfBounds.
		if (!gameObject.activeSelf)
			return;
		
		switch (collision.gameObject.tag) {
		case BALL_NAME_TAG:
		case CUE_BALL_NAME_TAG:
			var b = collision.gameObject.GetComponent<Ball> ();
			// Contact with ball number 0 sets CUE_RAIL_COLLISION_FLAG if that ball had already
			// touched a rail, otherwise BALL_COLLISION_FLAG.
			if (b.BallNumber == 0) {
				if ((b.collisionsQuality & RAIL_COLLISION_FLAG) != 0)
					collisionsQuality |= CUE_RAIL_COLLISION_FLAG;
				else
					collisionsQuality |= BALL_COLLISION_FLAG;
			} else {
				// Both balls receive the contact, but only the lower number broadcasts. For balls
				// 3 and 7, only ball 3 reports, and ball 0 reports its hits on numbered balls.
				if (BallNumber < b.BallNumber) {
					collisionsQuality |= BALL_COLLISION_FLAG;

					// The first contact point is used as the impact location.
					GlobalEventManager.Broadcast<float, Ball, ContactPoint>(GlobalEvent.BALLS_COLLIDED, ImpactForceCalculator.calc (rigidBody, collision.rigidbody), this, collision.contacts[0]);
				}
			}
			break;
		case RAIL_NAME_TAG:
			collisionsQuality |= RAIL_COLLISION_FLAG;
			GlobalEventManager.Broadcast<float, Ball, ContactPoint>(GlobalEvent.COLLIDED_WITH_OTHER, ImpactForceCalculator.calc (rigidBody, null), this, collision.contacts[0]);
			break;
		case STICK_NAME_TAG:
		case RACK_NAME_TAG:
			GlobalEventManager.Broadcast<float, Ball, ContactPoint>(GlobalEvent.COLLIDED_WITH_OTHER, ImpactForceCalculator.calc (rigidBody, null), this, collision.contacts[0]);
			break;
		}
	}

	private float GetBallVelocity(Ball ball)
	{
		var v = ball.GetComponent<Rigidbody> ().velocity;
		return v.magnitude;
	}

	/// <summary>
	/// Any trigger counts as a pocket, and its transform is passed on as the hole.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		BallOutOfBounds (other.transform);
	}

	/// <summary>
	/// Sends BALL_FELL and then BALL_STOPPED with true, so listeners see the fall before the stop.
	/// It then deactivates the ball.
	/// </summary>
	protected virtual void BallOutOfBounds(Transform hole)
	{
		ballMoving = false;
		GlobalEventManager.Broadcast<Ball, Vector3, Transform>(GlobalEvent.BALL_FELL, this, transform.position, hole);
		GlobalEventManager.Broadcast<Ball, bool, int>(GlobalEvent.BALL_STOPPED, this, true, collisionsQuality);
		gameObject.SetActive (false);
	}

	public void Stop() {
		rigidBody.velocity = Vector3.zero;
		rigidBody.angularVelocity = Vector3.zero;
		collisionsQuality = 0;
	}
}
