/*
 * Runs a popup where the player drags a dot across a cue-ball image to choose spin. On close it
 * turns the dot's offset into a vector measured in ball radii and broadcasts it. Global events
 * supply a suggested spin, requests to show the panel, per-hit resets and a help status.
 * InstallContents must run before dragging, showing or closing, since those use the cached
 * transforms and radius. In set-spin help mode, Close returns without closing until the chosen
 * vector is close to the suggestion.
 */
using UnityEngine;

public class SpinPanel : BasePopup {

    private float cueRadius;
    private float maxAllowableSpin;

    private Transform dotTransform;
    private RectTransform dotRectTransform;
    private Transform centeredDotTransform;
    private RectTransform spotHelpRectTransform;

    private Vector2 spinHelp;
    private int helpStatus;

    protected override void InstallContents() {
        Transform container = transform.FindChild("Container");

        Transform cueBall = container.FindChild("CueBG");
        Rect cueRect = cueBall.GetComponent<RectTransform>().rect;
        // Half the smaller side, so a 200x160 rect gives a radius of 80 and a drag cap of 64.
        cueRadius = Mathf.Min(cueRect.width, cueRect.height) / 2;
        maxAllowableSpin = 0.8f * cueRadius;

        dotTransform = cueBall.FindChild("SpinDot");
        centeredDotTransform = cueBall.FindChild("CenteredSpinDot");

        dotRectTransform = dotTransform.GetComponent<RectTransform>();
        spotHelpRectTransform = cueBall.FindChild("SpinHelp").GetComponent<RectTransform>();
    }

    void Start() {

    }

    void OnLevelWasLoaded(int levelId) {
        if (levelId == 2) {
            InstallContents();
            HidePopup();
        }
    }

    protected override void InstallListeners() { 
        GlobalEventManager.AddListener<Vector2>(GlobalEvent.SET_SPIN_HELP, SetSpinHelp);
        GlobalEventManager.AddListener(GlobalEvent.UI_SHOW_SPIN_PANEL, ShowSpinPanel);
        GlobalEventManager.AddListener<int>(GlobalEvent.GAME_HITS_UPDATED, Reset);
        GlobalEventManager.AddListener<int>(GlobalEvent.HELP_STATUS_CHANGED, OnHelpStatusChanged);
    }

    public override void DoExtraDestroy() {
        GlobalEventManager.RemoveListener<Vector2>(GlobalEvent.SET_SPIN_HELP, SetSpinHelp);
        GlobalEventManager.RemoveListener(GlobalEvent.UI_SHOW_SPIN_PANEL, ShowSpinPanel);
        GlobalEventManager.RemoveListener<int>(GlobalEvent.GAME_HITS_UPDATED, Reset);
        GlobalEventManager.RemoveListener<int>(GlobalEvent.HELP_STATUS_CHANGED, OnHelpStatusChanged);
    }

    public void OnDrag() {
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Copying the centre's y leaves the drag target differing from the centre only in x and z.
        mousePosition.y = centeredDotTransform.position.y;

        // MoveTowards caps the dot's distance from the centre at the local limit scaled into world
        // units.
        dotTransform.position = Vector3.MoveTowards(centeredDotTransform.position, mousePosition, maxAllowableSpin * CanvasUtils.CANVAS_LOCAL_SCALE_FACTOR);
    }

    public void OnLeave() {
        // Offsets under 30 local units snap back to the centre, so a slight drag gives no spin.
        if(dotRectTransform.anchoredPosition.magnitude < 30) {
            dotRectTransform.anchoredPosition = Vector2.zero;
        }
    }

    void Reset(int numberOfHits) {
        helpStatus = -1;
        dotRectTransform.anchoredPosition = Vector2.zero;
        spinHelp = Vector2.zero;
        // Listeners get zero spin at once, without waiting for the panel to close.
        GlobalEventManager.Broadcast<Vector2>(GlobalEvent.SPIN_VECTOR_UPDATED, Vector2.zero);
    }

    void SetSpinHelp(Vector2 spinValue) {
        // Zero vectors are ignored, so the last suggestion stays until Reset clears it.
        if(spinValue!=Vector2.zero) {
            spinHelp = spinValue;
        }
    }

    void ShowSpinPanel() {
        if(spinHelp != Vector2.zero) {
            spotHelpRectTransform.gameObject.SetActive(true);
            // The suggestion is in radius units, so (0.5, 0) with radius 80 puts the marker at
            // (40, 0).
            spotHelpRectTransform.anchoredPosition = spinHelp * cueRadius;
        }
        else {
            spotHelpRectTransform.gameObject.SetActive(false);
        }
        ShowPopup();
    }

    public void SpotHelpClicked() {
        // Dividing by the same radius in Close turns this offset back into exactly the suggested
        // vector.
        dotRectTransform.anchoredPosition = spinHelp * cueRadius;
    }

    void OnHelpStatusChanged(int status) {
        helpStatus = status;
    }

    public override void Close(bool withAnimation) {
        // Dividing by the radius turns a dot at (40, -20) with radius 80 into (0.5, -0.25).
        float xPos = dotRectTransform.anchoredPosition.x / cueRadius;
        float yPos = dotRectTransform.anchoredPosition.y / cueRadius;

        Vector2 spinVector = new Vector2(xPos, yPos);

        if (helpStatus == LevelHudBehavior.HELP_STATUS_SET_SPIN) {
            // Returning here skips both the broadcast and the base close, so the popup stays open.
            if (!CueBall.AreSpinVectorsClose(spinVector, spinHelp))
                return;
        } 
        GlobalEventManager.Broadcast<Vector2>(GlobalEvent.SPIN_VECTOR_UPDATED, spinVector);
                
        base.Close(withAnimation);
        
    }
}
