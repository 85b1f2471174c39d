/*
 * Turns a downward drag on a UI stick into shot power. OnStartDrag records the pointer, OnDrag
 * moves the stick along y only and fills PowerIndicator, and OnRelease turns the distance into a
 * power fraction. On release it broadcasts POWER_CONTROL, or NOT_ENOUGH_POWER during shoot help
 * when the power is not within 0.2 of the needed value. Playing and help status events gate all
 * three handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerController : MonoBehaviour {

	public Image PowerIndicator;

	/// <summary>
	/// Limits taken from the parent's height: for a height of 400, maxDrag is 340 and minDrag is
	/// 28.
	/// </summary>
	private float maxDrag, minDrag;
	private bool interactionAllowed;

    private RectTransform stickRectTransform;
    private Vector2 stickInitialAnchoredPosition;

    private Vector3 startInputPoisition;

    private int helpStatus;
    private float neededPower;

    void Awake() {

		GlobalEventManager.AddListener<int> (GlobalEvent.PLAYING_STATUS_CHANGED, OnPlayingStatusChanged);
		GlobalEventManager.AddListener<int> (GlobalEvent.HELP_STATUS_CHANGED, OnHelpStatusChanged);
        GlobalEventManager.AddListener<float>(GlobalEvent.NEEDED_POWER_VALUE, UpdateNeededPower);
    }

	// Use this for initialization
	void Start () {
		var r = transform.parent.GetComponent<RectTransform> ().rect;
		maxDrag = r.height * 0.85f;
		minDrag = r.height * 0.07f;

        stickRectTransform = GetComponent<RectTransform>();
        stickInitialAnchoredPosition = stickRectTransform.anchoredPosition;
    }

    public void OnStartDrag() {
        if (!interactionAllowed)
            return;

        // Origin that later OnDrag calls measure against, so OnStartDrag must run first.
        startInputPoisition = Input.mousePosition;
    }

    public void OnDrag() {
        if (!interactionAllowed)
            return;

        // we only want to map the y 
        Vector3 mousePos = startInputPoisition;
        mousePos.y = Input.mousePosition.y;

        // Moves from the initial position toward the canvas-scaled offset by at most maxDrag,
        // which caps travel.
        Vector2 anchoredPos = Vector2.MoveTowards(stickInitialAnchoredPosition, (mousePos - startInputPoisition) / CanvasUtils.CANVAS_SCALE_FACTOR, maxDrag);
        stickRectTransform.anchoredPosition = anchoredPos;

        // prevent the stick to move upwards
        if (stickRectTransform.anchoredPosition.y > stickInitialAnchoredPosition.y)
            stickRectTransform.anchoredPosition = stickInitialAnchoredPosition;

        float dist = Vector2.Distance(stickRectTransform.anchoredPosition, stickInitialAnchoredPosition);
        // A drag of 170 with maxDrag 340 fills half the indicator.
        PowerIndicator.fillAmount = dist / maxDrag;
    }

    public void OnRelease() {
		if (!interactionAllowed)
			return;

		float dist = Vector2.Distance(stickRectTransform.anchoredPosition, stickInitialAnchoredPosition);

        // Drags no longer than minDrag fire nothing, but the stick still resets below.
        if (dist > minDrag) {
            float powerPercent = dist / maxDrag;

            // Outside shoot help any power is sent. During it, the power must be within 0.2 of the
            // needed value.
            if (helpStatus != LevelHudBehavior.HELP_STATUS_SHOOT || CueBall.ArePowersClose(powerPercent, neededPower))
			    GlobalEventManager.Broadcast<float>(GlobalEvent.POWER_CONTROL, powerPercent);
            else 
                GlobalEventManager.Broadcast(GlobalEvent.NOT_ENOUGH_POWER);
        }

        // Always returns the stick and indicator to rest after a release.
        stickRectTransform.anchoredPosition = stickInitialAnchoredPosition;
        PowerIndicator.fillAmount = 0;
    }

    private void OnPlayingStatusChanged(int status) {
		interactionAllowed = status <= LevelGameObject.PLAYING_STATUS_WAITING_PLAYER;
		// -1 matches no help status, so the shoot-help power check is off until help is set again.
		helpStatus = -1;
	}

	// set the interaction allowed depending on the help status
	private void OnHelpStatusChanged(int status) {
		// if help in progress, then controlling is enabled
		interactionAllowed = status == LevelHudBehavior.HELP_STATUS_SHOOT;
		helpStatus = status;
	}

    private void UpdateNeededPower(float power) {
        neededPower = power;
    }

    private void OnDestroy() {
        GlobalEventManager.RemoveListener<int>(GlobalEvent.PLAYING_STATUS_CHANGED, OnPlayingStatusChanged);
        GlobalEventManager.RemoveListener<int>(GlobalEvent.HELP_STATUS_CHANGED, OnHelpStatusChanged);
        GlobalEventManager.RemoveListener<float>(GlobalEvent.NEEDED_POWER_VALUE, UpdateNeededPower);
    }
}
