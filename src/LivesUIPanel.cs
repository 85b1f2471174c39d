/*
 * Shows the lives count and a countdown to the next life from LIVES_UPDATED, and asks for more
 * lives only when none are left. A null next time means full; otherwise the timer text refreshes
 * every half second until the next update replaces it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LivesUIPanel : MonoBehaviour
{
    Text timerText;
    Text livesText;
    private DateTime? time;
    private int livesCount;

    Button button;

    private void Awake()
    {
        timerText = transform.FindChild("Timer").GetComponentInChildren<Text>();
        livesText = transform.FindChild("Count").GetComponentInChildren<Text>();

        button = GetComponent<Button>();
        GlobalEventManager.AddListener<int, DateTime?>(GlobalEvent.LIVES_UPDATED, LivesUpdated);
    }

    private void OnDestroy()
    {
        GlobalEventManager.RemoveListener<int, DateTime?>(GlobalEvent.LIVES_UPDATED, LivesUpdated);
    }

    public void ShowAddLives()
    {
        if (livesCount == 0)
        {
            GlobalEventManager.Broadcast(GlobalEvent.NEED_LIVES);
        }
    }

    void LivesUpdated(int count, DateTime? nextTime)
    {
        // Stops the previous refresh loop so only one runs after repeated updates.
        this.CancelInvoke("GetNextAwardTimeAndUpdateText");
        time = nextTime;
        livesCount = count;

        if (time == null)
        {
            timerText.text = "Full";
        }
        else
        {
            timerText.text = string.Empty;
            // Starts at once and repeats every 0.5 s.
            this.InvokeRepeating("GetNextAwardTimeAndUpdateText", 0, 0.5f);
        }

        livesText.text = count.ToString();

        button.interactable = (count == 0);
    }

    void GetNextAwardTimeAndUpdateText()
    {
        if (time != null)
        {
            var timeSpan = time.Value - DateTime.Now;
            if (timeSpan.Ticks <= 0)
            {
                timerText.text = "00:00";
            }
            else
            {
                // Shows only the minutes and seconds parts, so 1 h 5 min 3 s shows 05:03; a time
                // already passed shows 00:00.
                timerText.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
            }
        }
        else
        {
            timerText.text = "00:00";
        }
    }
}
