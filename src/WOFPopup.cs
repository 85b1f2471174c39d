using UnityEngine;
using System;
using UnityEngine.UI;

// Popup - Wheel Of Fortune. Show the spins left, the timer left to next spin and the wheel that can be spinned
public class WOFPopup : BasePopup
{
    public Image[] PrizesImages;    // Prize images in order on the wheel
    public ParticleSystem FX_WOF_Collect_Prize;     // Collect prize animation
    public ParticleSystem FX_WOF_Spin;              // Rotation of the wheel animation

	private Transform wheel;		// The part that rotates after spin animation
	private Text spinsLeft;			// Text in the inner panel for the number of spins left
	private Text timerText;			// Text in outer panel for timer

	private Transform spinResult;		// The result bubble after a spin
	private Image prizeImage; 	// Image in result bubble
	private Text prizeName; 	// Name in result bubble
    private Button spinButton;

	private int currentNumberOfSpins;	// current number of spins - received from spin manager and updated with global events
	private DateTime? nextSpinTime = null;		// When the next free spin comes

    private SystemPrize prize;                     // The structure of the received prize - with index, name and prize type
    private float animDuration;         // rotation duration
    private float stoppingAngle;        // rotation final angle
    private float angleStep;            // per frame misplacement
    private float angleShift;           // after some seconds of fast rotation do the wheel slow down

    /// <summary>
    /// Installs global listeners
    /// </summary>
    protected override void InstallListeners()
    {
        GlobalEventManager.AddListener<int, DateTime?>(GlobalEvent.SPINS_UPDATED, SpinsUpdated);
        GlobalEventManager.AddListener(GlobalEvent.UI_SHOW_SPINS_POPUP, ShowSpinsDialog);

        GlobalEventManager.AddListener<SystemPrize>(GlobalEvent.SEND_SPIN_PRIZE, GetPrize);
    }

    /// <summary>
    /// Popup has been destroyed, clean after yourself
    /// </summary>
    public override void DoExtraDestroy()
    {
        GlobalEventManager.RemoveListener<int, DateTime?>(GlobalEvent.SPINS_UPDATED, SpinsUpdated);
        GlobalEventManager.RemoveListener(GlobalEvent.UI_SHOW_SPINS_POPUP, ShowSpinsDialog);

        GlobalEventManager.RemoveListener<SystemPrize>(GlobalEvent.SEND_SPIN_PRIZE, GetPrize);
    }

    void ShowSpinsDialog()
    {
        if (currentNumberOfSpins == 0)
        {
            Close(false);
            GlobalEventManager.Broadcast(GlobalEvent.NEED_SPINS);
            return;
        }

        if (nextSpinTime != null)
        {
            InvokeRepeating("UpdateTimerText", 0.0f, 0.5f);
        }

        wheel.localRotation = Quaternion.identity;  // puts the wheel in position

        animDuration = 0.0f;                         // reset rotation duration
        spinResult.gameObject.SetActive(false);
        spinButton.interactable = true;

        ShowPopup();
    }

    /// <summary>
    /// Finds  references inside the popup for the popup elements
    /// </summary>
    protected override void InstallContents()
    {
		Transform container = this.transform.FindChild ("Container");
		Transform spinWheel = container.FindChild ("SpinWheel");
		wheel = spinWheel.FindChild ("Wheel");
		spinsLeft = spinWheel.FindChild ("SpinsLeft").GetComponent<Text> ();

		timerText = container.FindChild ("SpinsTimeLeft").GetComponent<Text> ();

		spinResult = container.FindChild ("SpinsResult");
        spinButton = container.FindChild("SpinButton").GetComponent<Button>();

        Transform bubbleContainer = spinResult.FindChild("Container");
        prizeImage = bubbleContainer.FindChild ("PrizeImage").GetComponent<Image> ();
		prizeName = bubbleContainer.FindChild("PrizeName").GetComponent<Text>();

        FX_WOF_Spin.gameObject.SetActive(false);
    }

    private void SpinsUpdated(int count, DateTime? nextTime)
    {
        currentNumberOfSpins = count;
        spinsLeft.text = count.ToString();
        CancelInvoke("UpdateTimerText");
        nextSpinTime = nextTime;

        if (nextSpinTime == null)
        {
            timerText.gameObject.SetActive(false);
        }
        else
        {
            timerText.text = string.Empty;
            timerText.gameObject.SetActive(true);

            if (gameObject.activeSelf)
            {
                InvokeRepeating("UpdateTimerText", 0.0f, 0.5f);
            }
        }

    }

    // Updates timer text
    private void UpdateTimerText()
    {
        if (nextSpinTime != null)
        {
            TimeSpan dateTimeDifference = nextSpinTime.Value - DateTime.Now;
            if (dateTimeDifference.Ticks <= 0)
            {
                timerText.text = "00:00:00";
            }
            else
            {
                timerText.text = "Free spin in " + string.Format("{0:D2}:{1:D2}:{2:D2}",
                    dateTimeDifference.Hours, dateTimeDifference.Minutes, dateTimeDifference.Seconds);
            }
        }
        else
        {
            timerText.text = "00:00:00";
        }
    }

    // Listners for prize
    private void GetPrize(SystemPrize prize)
    {
        this.prize = prize;
        animDuration = 0.0f;
        stoppingAngle = 36 + prize.Index * 72;  // 36 is 72 / 2 - adjust to place exactly under the arrow
        angleStep = -12.0f;     // rotation starts with negative, will go positive after adding up
        angleShift = 0.0f;
        InvokeRepeating("DoAnimation", 0.005f, 0.005f);
        FX_WOF_Spin.gameObject.SetActive(true);
        FX_WOF_Spin.Play();
    }

    /// <summary>
    /// Rotates the wheel, faster at first and slower after 1.5 seconds
    /// </summary>
    private void DoAnimation()
    {
        wheel.Rotate(0.0f, 0.0f, angleStep);

        animDuration += 0.005f;
        if (animDuration >= 2.5f)
        {
            animDuration = 0.0f;
            CancelInvoke("DoAnimation");
            wheel.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, stoppingAngle));

            // sets the sprite and prize name
            prizeImage.sprite = PrizesImages[prize.Index].sprite;
            prizeName.text = prize.Name;
            Invoke("ShowResult", 1.0f);
            return;
        }
        if (animDuration >= 1.5f)
        {
            if (angleShift == 0.0f)
            {
                float remainingDeegres = wheel.eulerAngles.z - stoppingAngle;      // make the wheel stop after a random number of actual rotations ( 12 equals 20 * 0.5f * 1.2f)
                if (remainingDeegres < 0.0f)
                {
                    remainingDeegres += 360.0f;
                }
                angleShift = (960.0f - remainingDeegres) / (1005.0f * 20.0f);
            }
            angleStep += angleShift;
        }
    }

    private void ShowResult ()
    {
        spinButton.interactable = true;
        spinResult.gameObject.SetActive(true);
        FX_WOF_Collect_Prize.gameObject.SetActive(true);
        FX_WOF_Collect_Prize.Play();
    }

	/// <summary>
	/// Sends the request for spin. Disable the swpin button at start on animation and listener will enable
	/// </summary>
	public void SpinWheel()
	{
        if (animDuration > 0.0f)
        {
            return;
        }
        spinButton.interactable = false;
        GlobalEventManager.Broadcast(GlobalEvent.USE_SPIN);
	}

	/// <summary>
	/// Collect spin - take it into account when player buys
	/// </summary>
	public void CollectPrize()
	{
        spinResult.gameObject.SetActive(false);
		GlobalEventManager.Broadcast<PrizesEnum>(GlobalEvent.COLLECT_SPIN_PRIZE, prize.PrizeType);
	}

    /// <summary>
    /// On popup close stop timers and effects
    /// </summary>
    public override void BeforeClose()
    {
        CancelInvoke("UpdateTimerText");
        CancelInvoke("DoAnimation");
        FX_WOF_Collect_Prize.gameObject.SetActive(false);
        FX_WOF_Spin.gameObject.SetActive(false);
    }
}
