/*
 * Keeps a running score plus a displayed score that catches up to it in steps, and reports both
 * through GlobalEventManager broadcasts and listeners. Falling balls add points scaled by a
 * multiplier that grows with each fall. CalculateExtras then either finishes at once, adds a bonus
 * for leftover seconds, or asks for hit scoring and waits for UI_HITS_SCORE_FINISHED before adding
 * that bonus. Update advances the displayed score and signals when it reaches the real score.
 * CancelScore freezes everything until Reset.
 */
using UnityEngine;

public class ScoreMultiplier : MonoBehaviour
{
    private int    score;
    private int    followUpScore;
    private float  timeFromStart;
    private int    secondsLeft;
    private int    multiplier          = 1;
    private bool   scoreCancelled      = false;
    private bool   fireFinishedEvent   = true;
    /// <summary>
    /// Update scales its decrement by 100, so 0.05 runs out within any frame longer than half a
    /// millisecond, giving about one display tick per frame.
    /// </summary>
    private float  followUpScoreTimer  = 0.05f;
    private int    scoreIncrement      = 40;

    public int Score
    {
        get
        {
            return score;
        }
    }

    void Awake()
    {
        GlobalEventManager.AddListener(GlobalEvent.UI_ADD_HIT_SCORE,OnAddHitScore);
        GlobalEventManager.AddListener(GlobalEvent.UI_HITS_SCORE_FINISHED,OnHitsScoreFinished);
    }
    
    // Update is called once per frame
    void Update()
    {
        if(scoreCancelled)
            return;

        //  update counting from start timer
        if(timeFromStart > 0)
            timeFromStart -= Time.deltaTime;

        //  Fill up the score visually if needed
        followUpScoreTimer -= Time.deltaTime * 100;
        // Also runs when score has dropped below the display after UndoBallFell; the tick then
        // moves the display down to match.
        if( followUpScoreTimer <= 0 && followUpScore != score  )
        {
            followUpScoreTimer = 0.05f;
            TickFollowScore();
            ScoreUpdate();

            // The finished and stop-sound events fire only on the tick where the display lands on
            // the real score.
            if(score == followUpScore)
            {
                //  Check whether to fire the finished event
                if(fireFinishedEvent)
                    GlobalEventManager.Broadcast(GlobalEvent.UI_SCORING_FINISHED);

                GlobalEventManager.Broadcast(GlobalEvent.STOP_SCORE_GAINED_SOUND);
            }

        }
    }

    public void CalculateTime(int numberOfBalls)
    {
        // Allows 60 seconds per ball, counted down in Update; 3 balls give 180 seconds.
        timeFromStart = numberOfBalls * 60;
    }

    public void CancelScore()
    {
        followUpScore = score;
        ScoreUpdate();
        scoreCancelled = true;
        GlobalEventManager.Broadcast(GlobalEvent.UI_SCORING_STOPPED);
    }

    public void Reset()
    {
        score               = 0;
        scoreCancelled      = false;
        multiplier          = 1;
        followUpScore       = 0;
        secondsLeft         = 0;
        fireFinishedEvent   = true;

        ScoreUpdate();
    }

    private void ScoreUpdate()
    {
        GlobalEventManager.Broadcast<int>(GlobalEvent.GAME_SCORE_UPDATED, followUpScore);
    }

    public void BallFell(Vector3 fallPosition)
    {
        // Uses the multiplier before raising it, so the first fall scores 1× BALL_SCORE and the
        // second 2×.
        int  amountToAdd = multiplier * GameProperties.BALL_SCORE;
        multiplier++;
        AddToScore(amountToAdd);
        CreateTextItem( fallPosition + new Vector3(5, 0, 20), amountToAdd.ToString(), false);
    }

    // in case of rolling back after having fallen
    public void UndoBallFell()
    {
        // Lowers the multiplier first so that the amount taken off equals the amount the last fall
        // added. Only score changes here; Update then brings the display down.
        multiplier--;

        int  amountToSubtract = multiplier * GameProperties.BALL_SCORE;
        score -= amountToSubtract;
    }

    public void ResetMultiplier()
    {
        multiplier = 1;
    }

    public void CalculateExtras(int numberOfHits)
    {
        secondsLeft = GetSecondsLeft();

        if(numberOfHits == 0)
        {
            //  No hits: finish now or apply the seconds left score
            if(secondsLeft == 0)            
                GlobalEventManager.Broadcast(GlobalEvent.UI_SCORING_FINISHED);
            else
                AddToScore(secondsLeft * GameProperties.EXTRA_SECOND_SCORE);
        }
        else // apply hit score first
        {
            // Holds back UI_SCORING_FINISHED until OnHitsScoreFinished has added the time bonus.
            fireFinishedEvent = false;
            GlobalEventManager.Broadcast<int>(GlobalEvent.UI_APPLY_HITS_SCORE, numberOfHits);
        }
    }

    private void CreateTextItem(Vector3 position,string textToDisplay,bool withLowSortOrder)
    {
        TextMover.CreateTextMover(position, textToDisplay, withLowSortOrder);
    }

    private void TickFollowScore()
    {
        // With an increment of 20 and a score of 1000, a display of 990 moves by 10 to land
        // exactly on 1000 rather than overshoot to 1010.
        if(followUpScore + scoreIncrement < score)
            followUpScore += scoreIncrement;
        else
            followUpScore += (score - followUpScore);

        GlobalEventManager.Broadcast(GlobalEvent.PLAY_SCORE_GAINED_SOUND);
    }

    private int GetSecondsLeft()
    {
        return Mathf.RoundToInt(timeFromStart);
    }

    private void OnAddHitScore()
    {
        AddToScore(GameProperties.EXTRA_HIT_SCORE);
        CreateTextItem(Vector3.forward * 10, GameProperties.EXTRA_HIT_SCORE.ToString(), true);
    }

    private void AddToScore(int value)
    {
        // The display catches up in steps of a fiftieth of the last amount added, so about 50
        // ticks; adding 1000 gives steps of 20, and an amount under 50 steps of 1.
        scoreIncrement = Mathf.Max(1, value / 50);
        score += value;
    }

    public void OnHitsScoreFinished()
    {
        // Turned back on so the tick that finishes the time bonus broadcasts UI_SCORING_FINISHED.
        fireFinishedEvent = true;

        //  Apply seconds left score, if any
        if(secondsLeft == 0)
            GlobalEventManager.Broadcast(GlobalEvent.UI_SCORING_FINISHED);
        else
            AddToScore(secondsLeft * GameProperties.EXTRA_SECOND_SCORE);
    }

    void OnDestroy()
    {
        // Unregisters the same handlers that Awake added.
        GlobalEventManager.RemoveListener(GlobalEvent.UI_ADD_HIT_SCORE,OnAddHitScore);
        GlobalEventManager.RemoveListener(GlobalEvent.UI_HITS_SCORE_FINISHED,OnHitsScoreFinished);
    }
}
