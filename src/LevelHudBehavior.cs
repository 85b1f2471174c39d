/*
 * Drives the in-level HUD: score and hit counters, the spin dot, the pause and spin buttons, and a
 * step-by-step tutorial on the first levels. The tutorial is a state machine in helpState. Each
 * handler checks or sets the state, shows one hint, broadcasts HELP_STATUS_CHANGED and subscribes
 * to the single event that advances to the next step, unsubscribing as it moves on. ResetHints
 * knows which listener belongs to which state, so it must run before helpState is changed outside
 * that flow. playingStatus is cached from PLAYING_STATUS_CHANGED to gate the button clicks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelHudBehavior : MonoBehaviour {

    /// <summary>
    /// These values go out with HELP_STATUS_CHANGED; helpState uses its own numbers 0 to 9, of
    /// which only some coincide with these.
    /// </summary>
    public const int HELP_STATUS_POWERUP = 0;
    public const int HELP_STATUS_SET_DIRECTION = 1;
    public const int HELP_STATUS_SHOOT = 2;
    public const int HELP_STATUS_SET_SPIN = 3;

    private Animator hitsAnimator;
    private Text smallHitsLabel;
    private Text bigHitsLabel;
    private Text scoreLabel;
    private RectTransform spinDot;
    private int playingStatus;
    private GameObject powerupDirectionHint;
    private GameObject powerupSpinHint;
    private GameObject powerupUndoHint;
    private GameObject directionHint;
    private GameObject powerHint;
    private Text powerHintText;
    private GameObject spinHint;
    private GameObject oneShotHint;
    /// <summary>
    /// 0 means no tutorial. 1 waits for the first power-up click with the direction power-up hint
    /// shown, 2 is aiming, 3 waits for a shot, and 4 waits for the balls to stop. 5 waits for a
    /// click with the undo hint shown, 6 waits with the spin power-up hint shown, 7 waits for spin
    /// input, 8 is the final shot, and 9 is the one-shot hint on level 2.
    /// </summary>
    private int helpState;
    private int levelId;
    private float spinCueRadius;

    private void Awake()
    {
        var upperPanel = transform.FindChild("UpperPanel");
        scoreLabel = upperPanel.FindChild("ScoreValue").gameObject.GetComponent<Text>();

        var hits = upperPanel.FindChild("Hits");
        hitsAnimator = hits.GetComponent<Animator>();
        smallHitsLabel = hits.FindChild("Value").gameObject.GetComponent<Text>();
        bigHitsLabel = hits.FindChild("BigValue").gameObject.GetComponent<Text>();

        bigHitsLabel.gameObject.SetActive(false);

        var spinButton = transform.FindChild("SidePanel").FindChild("Container").FindChild("SpinButton");
        var spinCueRect = spinButton.GetComponent<RectTransform>().rect;
        // Dot travel is 40% of the button's smaller side; a 100 by 80 button gives a radius of 32.
        spinCueRadius = Mathf.Min(spinCueRect.width, spinCueRect.height) * 0.4f;
        spinDot = spinButton.FindChild("Dot").GetComponent<RectTransform>();

        powerupDirectionHint = transform.FindChild("PowerupDirectionHint").gameObject;
        powerupDirectionHint.SetActive(false);
        powerupSpinHint = transform.FindChild("PowerupSpinHint").gameObject;
        powerupSpinHint.SetActive(false);
        powerupUndoHint = transform.FindChild("PowerupUndoHint").gameObject;
        powerupUndoHint.SetActive(false);
        directionHint = transform.FindChild("DirectionHint").gameObject;
        directionHint.SetActive(false);
        powerHint = transform.FindChild("PowerHint").gameObject;
        powerHintText = powerHint.transform.FindChild("MessagePanel").FindChild("Text").GetComponent<Text>();
        powerHint.SetActive(false);
        spinHint = transform.FindChild("SpinHint").gameObject;
        spinHint.SetActive(false);
        oneShotHint = transform.FindChild("OneShotHint").gameObject;
        oneShotHint.SetActive(false);
        helpState = 0;

        GlobalEventManager.AddListener<int>(GlobalEvent.GAME_SCORE_UPDATED, UpdateScoreLabel);
        GlobalEventManager.AddListener<int>(GlobalEvent.GAME_HITS_UPDATED, UpdateHitsLabel);
        GlobalEventManager.AddListener<int>(GlobalEvent.PLAYING_STATUS_CHANGED, OnPlayingStatusChanged);
        GlobalEventManager.AddListener<int>(GlobalEvent.UI_APPLY_HITS_SCORE, OnApplyHitsScore);
        GlobalEventManager.AddListener<LevelEntity, List<PowerUp.PowerUpTypes>, bool>(GlobalEvent.LOAD_LEVEL, OnLoadLevel);
        GlobalEventManager.AddListener<float>(GlobalEvent.POWER_CONTROL, HitPowered);
        GlobalEventManager.AddListener<Vector2>(GlobalEvent.SPIN_VECTOR_UPDATED, UpdateSpinVector);
        GlobalEventManager.AddListener(GlobalEvent.NOT_ENOUGH_POWER, UpdatePowerHint);
    }

    private void Update()
    {
        // The level 2 hint stays until the next Fire1 press anywhere.
        if (helpState == 9)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                helpState = 0;
                oneShotHint.SetActive(false);
            }
        }
    }

    public void PauseClicked()
    {
        // Relies on the order of the status constants: pause works in every status up to balls
        // moving, while spin works only up to waiting for the player.
        if (playingStatus <= LevelGameObject.PLAYING_STATUS_BALLS_MOVING)
        {
            GlobalEventManager.Broadcast(GlobalEvent.UI_PAUSE);
        }
    }

    public void SpinButtonClicked()
    {
        if (playingStatus <= LevelGameObject.PLAYING_STATUS_WAITING_PLAYER)
        {
            GlobalEventManager.Broadcast(GlobalEvent.UI_SHOW_SPIN_PANEL);
        }
    }

    private void UpdateScoreLabel(int score)
    {
        // On the first update, the size that best fit picked is frozen as a fixed font size and
        // best fit is turned off, so later values keep that size. A best-fit size of 48 at
        // pixelsPerUnit 2 gives 24.
        if (scoreLabel.resizeTextForBestFit)
        {
            scoreLabel.fontSize = (int)(scoreLabel.cachedTextGenerator.fontSizeUsedForBestFit /scoreLabel.pixelsPerUnit);
            scoreLabel.resizeTextForBestFit = false;
        }
        scoreLabel.text = score.ToString();
    }

    private void UpdateHitsLabel(int hits)
    {
        if (smallHitsLabel.resizeTextForBestFit)
        {
            smallHitsLabel.fontSize = (int)(smallHitsLabel.cachedTextGenerator.fontSizeUsedForBestFit / smallHitsLabel.pixelsPerUnit);
            smallHitsLabel.resizeTextForBestFit = false;
        }
        smallHitsLabel.text = hits.ToString();
        bigHitsLabel.text = hits.ToString();
    }

    private void OnPlayingStatusChanged(int status)
    {
        playingStatus = status;
        // While the first tutorial step waits, every status change repeats the power-up prompt
        // after 0.2 s; Invoke finds the method by its name string.
        if (helpState == 1)
        {
            Invoke("BroadcastHelpStatus", 0.2f);
        }
    }

    private void BroadcastHelpStatus()
    {
        GlobalEventManager.Broadcast<int>(GlobalEvent.HELP_STATUS_CHANGED, LevelHudBehavior.HELP_STATUS_POWERUP);
    }

    private void OnApplyHitsScore(int remainingHits)
    {
        hitsAnimator.SetBool("Expand", true);

        StartCoroutine(ApplyScoreAnimation(remainingHits));
    }

    /// <summary>
    /// Counts leftover hits into the score one per second. After a 0.5 s lead-in, each hit gets a
    /// broadcast and a label decrement; then come 1 s before collapsing and 1 s before
    /// UI_HITS_SCORE_FINISHED. So 3 hits take 5.5 s and 0 hits take 2.5 s.
    /// </summary>
    private IEnumerator ApplyScoreAnimation(int remainingHits)
    {
        yield return new WaitForSeconds(0.5f);

        while (remainingHits != 0)
        {
            yield return new WaitForSeconds(1f);
            GlobalEventManager.Broadcast(GlobalEvent.UI_ADD_HIT_SCORE);
            remainingHits--;
            smallHitsLabel.text = remainingHits.ToString();
            bigHitsLabel.text = remainingHits.ToString();
        }

        yield return new WaitForSeconds(1f);
        hitsAnimator.SetBool("Expand", false);

        yield return new WaitForSeconds(1f);


        GlobalEventManager.Broadcast(GlobalEvent.UI_HITS_SCORE_FINISHED);
    }

    private void OnLoadLevel(LevelEntity level, List<PowerUp.PowerUpTypes> powerUps, bool challangeLevel)
    {
        levelId = level.Id;
        ResetHints();

        // Only regular levels with Id 0 and 1 get the guided tutorial, and Id 2 gets the one-shot
        // hint; challenge levels and other ids end with every hint hidden.
        if (!challangeLevel)
        {
            switch (levelId)
            {
                case 0:
                case 1:
                    helpState = HELP_STATUS_SET_DIRECTION;
                    powerupDirectionHint.SetActive(true);
                    GlobalEventManager.AddListener<PowerUp.PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED, OnPowerupUsed);
                    break;
                case 2:
                    helpState = 9;
                    oneShotHint.SetActive(true);
                    break;
            }
        }
    }

    private void ResetHints()
    {
        // Each case drops the listener that this state left registered.
        switch (helpState)
        {
            case 1:
            case 5:
            case 6:
                GlobalEventManager.RemoveListener<PowerUp.PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED, OnPowerupUsed);
                break;
            case 2:
                GlobalEventManager.RemoveListener<Vector3, bool>(GlobalEvent.CUE_DIRECTION_CHANGED, OnCueDirectionChanged);
                break;
            case 4:
                GlobalEventManager.RemoveListener(GlobalEvent.ALL_BALLS_STOPPED, BallsStopped);
                break;

        }

        helpState = 0;
        powerupDirectionHint.SetActive(false);
        powerupSpinHint.SetActive(false);
        powerupUndoHint.SetActive(false);
        directionHint.SetActive(false);
        powerHint.SetActive(false);
        spinHint.SetActive(false);
        oneShotHint.SetActive(false);
    }

    private void OnPowerupUsed(PowerUp.PowerUpTypes type, string id, bool free)
    {
        // Unsubscribed first so each click is handled once. Only the IP1 branch subscribes again,
        // and a type with no case just removes the listener.
        GlobalEventManager.RemoveListener<PowerUp.PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED, OnPowerupUsed);

        switch (type)
        {
            // IP1 moves from the undo step (5) to the spin power-up step (6).
            case PowerUp.PowerUpTypes.IP1:
                powerupUndoHint.SetActive(false);
                helpState = 6;
                GlobalEventManager.Broadcast<int>(GlobalEvent.HELP_STATUS_CHANGED, LevelHudBehavior.HELP_STATUS_POWERUP);
                powerupSpinHint.SetActive(true);
                GlobalEventManager.AddListener<PowerUp.PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED, OnPowerupUsed);
                break;
            // IP2 moves to waiting for spin input (7); the next step comes from UpdateSpinVector,
            // which stays subscribed for the HUD's lifetime.
            case PowerUp.PowerUpTypes.IP2:
                powerupSpinHint.SetActive(false);
                helpState = 7;
                GlobalEventManager.Broadcast<int>(GlobalEvent.HELP_STATUS_CHANGED, LevelHudBehavior.HELP_STATUS_SET_SPIN);
                spinHint.SetActive(true);
                break;
            // IP3 leaves the opening step for aiming (2) and waits for direction updates.
            case PowerUp.PowerUpTypes.IP3:
                powerupDirectionHint.SetActive(false);
                helpState = 2;
                GlobalEventManager.Broadcast<int>(GlobalEvent.HELP_STATUS_CHANGED, LevelHudBehavior.HELP_STATUS_SET_DIRECTION);
                directionHint.SetActive(true);
                GlobalEventManager.AddListener<Vector3, bool>(GlobalEvent.CUE_DIRECTION_CHANGED, OnCueDirectionChanged);
                break;

        }
    }

    private void OnCueDirectionChanged(Vector3 direction, bool isCloseToNeeded)
    {
        // Advances to the shot step only when the aim is reported close to the needed one; other
        // updates are ignored.
        if (isCloseToNeeded)
        {
            GlobalEventManager.RemoveListener<Vector3, bool>(GlobalEvent.CUE_DIRECTION_CHANGED, OnCueDirectionChanged);
            directionHint.SetActive(false);
            helpState = 3;
            GlobalEventManager.Broadcast<int>(GlobalEvent.HELP_STATUS_CHANGED, LevelHudBehavior.HELP_STATUS_SHOOT);
            powerHintText.text = "Drag down to shoot";
            powerHint.SetActive(true);
        }
    }

    private void HitPowered(float power)
    {
        // Only levels 0 and 1 react to a shot here, and the power hint is always hidden. Level 1
        // in the shot step goes on to wait for the balls to stop. Every other case ends the
        // tutorial, including level 0 after its shot and level 1 after the spin shot in state 8.
        if (levelId < 2)
        {
            powerHint.SetActive(false);
            if (levelId == 1 && helpState == 3)
            {
                helpState = 4;
                GlobalEventManager.AddListener(GlobalEvent.ALL_BALLS_STOPPED, BallsStopped);
            }
            else
            {
                ResetHints();
            }
        }
    }

    /// <summary>
    /// Once the balls rest on level 1, the tutorial continues with the undo hint and listens for
    /// power-up clicks again.
    /// </summary>
    private void BallsStopped()
    {
        GlobalEventManager.RemoveListener(GlobalEvent.ALL_BALLS_STOPPED, BallsStopped);
        helpState = 5;
        GlobalEventManager.Broadcast<int>(GlobalEvent.HELP_STATUS_CHANGED, LevelHudBehavior.HELP_STATUS_POWERUP);
        powerupUndoHint.SetActive(true);
        GlobalEventManager.AddListener<PowerUp.PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED, OnPowerupUsed);
    }

    private void UpdateSpinVector(Vector2 spin)
    {
        // The first spin change during step 7 leads to the final shot step; the dot still moves on
        // every call.
        if (helpState == 7)
        {
            spinHint.SetActive(false);
            helpState = 8;
            GlobalEventManager.Broadcast<int>(GlobalEvent.HELP_STATUS_CHANGED, LevelHudBehavior.HELP_STATUS_SHOOT);
            powerHintText.text = "Drag down to shoot";
            powerHint.SetActive(true);
        }

        // spin is scaled by spinCueRadius, so (0.5, -1) with radius 32 places the dot at (16,
        // -32).
        spinDot.anchoredPosition = spin * spinCueRadius;
    }

    private void UpdatePowerHint()
    {
        // Only the text changes; whether the power hint is visible is left to the tutorial steps.
        powerHintText.text = "Try to drag more";
    }

    private void OnDestroy()
    {
        GlobalEventManager.RemoveListener<int>(GlobalEvent.GAME_SCORE_UPDATED, UpdateScoreLabel);
        GlobalEventManager.RemoveListener<int>(GlobalEvent.GAME_HITS_UPDATED, UpdateHitsLabel);
        GlobalEventManager.RemoveListener<int>(GlobalEvent.PLAYING_STATUS_CHANGED, OnPlayingStatusChanged);
        GlobalEventManager.RemoveListener<int>(GlobalEvent.UI_APPLY_HITS_SCORE, OnApplyHitsScore);
        GlobalEventManager.RemoveListener<LevelEntity, List<PowerUp.PowerUpTypes>, bool>(GlobalEvent.LOAD_LEVEL, OnLoadLevel);
        GlobalEventManager.RemoveListener<float>(GlobalEvent.POWER_CONTROL, HitPowered);
        GlobalEventManager.RemoveListener<Vector2>(GlobalEvent.SPIN_VECTOR_UPDATED, UpdateSpinVector);
        GlobalEventManager.RemoveListener(GlobalEvent.NOT_ENOUGH_POWER, UpdatePowerHint);
        // Also drops whatever tutorial listener the current state holds.
        ResetHints();
    }

}
