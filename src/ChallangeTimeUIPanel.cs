/*
 * Shows a countdown for a timed challenge: a show event activates the panel, sets a deadline and
 * polls it twice a second to write mm:ss. A hide event stops polling and deactivates the panel,
 * and reaching the deadline broadcasts a timeout once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallangeTimeUIPanel : MonoBehaviour {
    private Text timerText;
    private DateTime time;

    private void Awake() {
        timerText = transform.FindChild("TimerView").FindChild("Timer").GetComponentInChildren<Text>();
        // Listeners are registered here, before Start hides the panel, and removed only in
        // OnDestroy.
        GlobalEventManager.AddListener(GlobalEvent.RTG_SHOW_CHALLANGE_TIMER, ShowChallanageTimer);

        GlobalEventManager.AddListener(GlobalEvent.RTG_HIDE_CHALLANGE_TIMER, HideChallanageTimer);
    }

    private void Start() {
        HideChallanageTimer();
    }

    private void OnDestroy() {
        GlobalEventManager.RemoveListener(GlobalEvent.RTG_SHOW_CHALLANGE_TIMER, ShowChallanageTimer);
        GlobalEventManager.RemoveListener(GlobalEvent.RTG_HIDE_CHALLANGE_TIMER, HideChallanageTimer);
    }

    private void ShowChallanageTimer() {
        gameObject.SetActive(true);
        if (timerText.resizeTextForBestFit) {
            // Copies the size chosen by best fit into fontSize, scaled by pixelsPerUnit, then
            // turns best fit off so the size stays fixed; this runs only on the first show.
            timerText.fontSize = (int) (timerText.cachedTextGenerator.fontSizeUsedForBestFit / timerText.pixelsPerUnit);
            timerText.resizeTextForBestFit = false;
        }

        // Cancelling first keeps a repeated show from running two repeating invokes.
        CancelInvoke("UpdateTimeNext");
        time = DateTime.Now.AddSeconds(GameProperties.COMPETITION_TIME_TO_FINISH);
        timerText.text = string.Empty;

        InvokeRepeating("UpdateTimeNext", 0.0f, 0.5f);
    }

    private void HideChallanageTimer() {
        CancelInvoke("UpdateTimeNext");
        gameObject.SetActive(false);
    }

    private void UpdateTimeNext() {
        TimeSpan tleft = time - DateTime.Now;

        if (tleft.Ticks <= 0) {
            Debug.Log(" ******** Cancled the invoke ");
            GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_TIMEOUT);
            timerText.text = "00:00";
            CancelInvoke("UpdateTimeNext");
        } else {
            // Only the minute and second parts are shown, e.g. 90.4 s left gives 01:30.
            timerText.text = string.Format("{0:D2}:{1:D2}", tleft.Minutes, tleft.Seconds);
        }
    }
}
