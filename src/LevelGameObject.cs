/*
 * Builds and runs one pool-style puzzle level from the static Level metadata. Awake spawns the
 * balls, sticks and racks, records their positions, gives the cue ball its target push and
 * subscribes to global events, and Start then resets scoring and ball tracking. Play then runs on
 * events: HIT_USED spends a hit and snapshots positions, BALL_FELL counts pocketed balls,
 * ALL_BALLS_STOPPED picks won, failed or waiting, and UI_SCORING_FINISHED reports a win through
 * LEVEL_FINISHED. Power-up clicks can undo the last shot back to that snapshot or reveal the spin
 * and direction hints. Which levels used a hint is persisted in static JSON maps shared by every
 * instance.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using SimpleJSON;

public class LevelGameObject : MonoBehaviour
{
    /// <summary>
    /// Values of playingStatus. BallsStopped judges the shot only while the status is BALLS_MOVING,
    /// which OnHitUsed sets.
    /// </summary>
    public const int PLAYING_STATUS_START = -1;
    public const int PLAYING_STATUS_WAITING_PLAYER = 0;
    public const int PLAYING_STATUS_BALLS_MOVING = 1;
    public const int PLAYING_STATUS_FAILED = 2;
    public const int PLAYING_STATUS_WON = 3;

    /// <summary>
    /// Key in LevelsPackage.Metadata holding the hex string that Awake turns into the camera
    /// background colour.
    /// </summary>
    const String JSON_PACKAGE_COLOR = "bgColor";

    /// <summary>
    /// Level, LevelsPackage and ChallangeLevel are read in Awake, so they must be set before this
    /// component wakes. Level.Metadata must hold the hits, balls and shot values used there.
    /// </summary>
    public static LevelEntity Level;
    public static Package LevelsPackage;
    public static List<PowerUp.PowerUpTypes> PowerUps;
    public static bool ChallangeLevel = false;

    /// <summary>
    /// Maps a level id string to true once the direction hint was used on that level. It is static,
    /// so it is loaded only once by InitLevelsUsedPowerups and carries over between levels.
    /// </summary>
    static JSONNode levelsUsedDirectionHint;
    static String DIRECTION_POWERPS_USED_KEY = "LevelsUsedDirectionHint";

    static JSONNode levelsUsedSpinHint;
    static String SPIN_POWERPS_USED_KEY = "LevelsUsedSpinHint";

    /// <summary>
    /// The level's hit budget. The IP1 undo compares numberOfHits with it to tell when the level is
    /// back to its state before any hit.
    /// </summary>
    private int originalNumberOfHits;
    private int numberOfHits;
    private bool cueBallFell = false;
    /// <summary>
    /// Stays true until the first HIT_USED. TerminateLevel uses it to choose between recording a
    /// failure and simply leaving.
    /// </summary>
    private bool firstHit = true;
    private bool directionHintUsed = false;
    private bool spinHintUsed = false;
    private float spinX;
    private float spinY;

    private ScoreMultiplier scoreMultiplier;

    private int numberOfBallsToFinish;
    private int playingStatus = PLAYING_STATUS_START;

    private CueBall cueBall;
    /// <summary>
    /// Maps each spawned ball to its position at the start of the current shot. OnHitUsed refreshes
    /// it and the IP1 undo restores from it.
    /// </summary>
    private Dictionary<GameObject, Vector3> ballsPositions;
    /// <summary>
    /// For each rack, index 0 holds its position and index 1 its Euler rotation.
    /// </summary>
    private Dictionary<GameObject, Vector3[]> racksPositions;

    void Awake()
    {
        scoreMultiplier = this.gameObject.AddComponent<ScoreMultiplier>();
        JSONNode metadata = Level.Metadata;

        originalNumberOfHits = metadata["hits"].AsInt;
        numberOfHits = originalNumberOfHits;

        ballsPositions = new Dictionary<GameObject, Vector3>();
        JSONArray balls = metadata["balls"].AsArray;
        // One entry is expected to be the cue ball, so 4 entries leave 3 object balls to pocket.
        numberOfBallsToFinish = balls.Count - 1;

        GameObject cuePrefab = Resources.Load("Prefabs/CoreGame/Cue") as GameObject;
        GameObject ballPrefab = Resources.Load("Prefabs/CoreGame/Ball") as GameObject;

        foreach (JSONNode ball in balls.Children)
        {
            float x = ball["x"].AsFloat;
            float z = ball["z"].AsFloat;
            int number = ball["num"].AsInt;

            GameObject ballObject;

            // Number 0 marks the cue ball. The metadata needs such an entry, since cueBall is used
            // unchecked further down.
            if (number == 0)
            {
                ballObject = Instantiate(cuePrefab);
                cueBall = ballObject.GetComponent<CueBall>();
            } else
            {
                ballObject = Instantiate(ballPrefab);
                // The material is picked by number, so ball 5 loads Materials/CoreGame/Ball5.
                ballObject.GetComponent<Renderer>().material = Resources.Load("Materials/CoreGame/Ball" + number) as Material;
            }

            ballObject.GetComponent<Ball>().BallNumber = number;
            ballObject.transform.position = new Vector3(x, 0, z);
            ballsPositions.Add(ballObject, ballObject.transform.position);
        }

        // Gets the full ball count, cue ball included.
        scoreMultiplier.CalculateTime(balls.Count);

        JSONArray sticks = metadata["sticks"].AsArray;

        // Sticks and racks are optional. When the array is absent, nothing is spawned.
        if (sticks != null)
        {
            GameObject stickPrefab = Resources.Load("Prefabs/CoreGame/Stick") as GameObject;
            foreach (JSONNode stick in sticks.Children)
            {
                float x = stick["x"].AsFloat;
                float z = stick["z"].AsFloat;
                float rotation = stick["rot"].AsFloat;

                GameObject stickObject = Instantiate(stickPrefab);
                stickObject.transform.position = new Vector3(x, 0, z);
                // Only the yaw comes from rot. The prefab's x and z tilt are kept.
                stickObject.transform.eulerAngles = new Vector3(stickObject.transform.eulerAngles.x, rotation, stickObject.transform.eulerAngles.z);
            }
        }

        racksPositions = new Dictionary<GameObject, Vector3[]>();
        JSONArray racks = metadata["racks"].AsArray;

        if (racks != null)
        {
            GameObject rackPrefab = Resources.Load("Prefabs/CoreGame/Rack") as GameObject;
            foreach (JSONNode rack in racks.Children)
            {
                float x = rack["x"].AsFloat;
                float z = rack["z"].AsFloat;
                float rotation = rack["rot"].AsFloat;

                GameObject rackObject = Instantiate(rackPrefab);
                rackObject.transform.position = new Vector3(x, 0, z);
                rackObject.transform.eulerAngles = new Vector3(rackObject.transform.eulerAngles.x, rotation, rackObject.transform.eulerAngles.z);

                // Spawn-time snapshot of the rack, so an undo before the first refresh still has
                // values to restore.
                Vector3[] values = new Vector3[2];
                values[0] = rackObject.transform.position;
                values[1] = rackObject.transform.rotation.eulerAngles;

                racksPositions.Add(rackObject, values);
            }
        }

        float power = metadata["power"].AsFloat;
        float dirx = metadata["dirx"].AsFloat;
        float dirz = metadata["dirz"].AsFloat;

        this.spinX = metadata["spinx"].AsFloat;
        this.spinY = metadata["spiny"].AsFloat;

        // Hands the cue ball the level's intended shot. spinX and spinY are also kept for the spin
        // hint and its power-up check.
        cueBall.SetNeededPushValues(new Vector3(dirx, 0, dirz), new Vector3(spinX, spinY, 0), power);

        GlobalEventManager.AddListener<Ball, Vector3, Transform>(GlobalEvent.BALL_FELL, OnBallFall);
        GlobalEventManager.AddListener<Vector3, Vector3, float>(GlobalEvent.HIT_USED, OnHitUsed);
        GlobalEventManager.AddListener(GlobalEvent.ALL_BALLS_STOPPED, BallsStopped);
        GlobalEventManager.AddListener(GlobalEvent.TERMINATE_LEVEL, TerminateLevel);
        GlobalEventManager.AddListener<PowerUp.PowerUpTypes, String, bool>(GlobalEvent.UI_POWER_UP_CLICKED, OnPowerUpClicked);
        GlobalEventManager.AddListener<Ball>(GlobalEvent.BALL_MOVED, BallsMoved);
        GlobalEventManager.AddListener(GlobalEvent.UI_SCORING_FINISHED, ScoringFinished);
        GlobalEventManager.AddListener<Ball, bool, int>(GlobalEvent.BALL_STOPPED, BallStopped);
        GlobalEventManager.AddListener(GlobalEvent.RTG_CHALLANGE_FINISHED, ChallangeFinished);

        Camera.main.backgroundColor = SystemUtil.HexToColor((String)LevelsPackage.Metadata[JSON_PACKAGE_COLOR]);

        // Runs after the event subscriptions. Start relies on the maps it loads when InitPowerups
        // reads them.
        InitLevelsUsedPowerups();
    }

    private static void InitLevelsUsedPowerups()
    {
        if (levelsUsedDirectionHint == null)
        {
            // Loads the saved map, or an empty JSONClass when nothing is stored. Seeding it below
            // means the map is saved non-empty, so the seeding happens only once.
            levelsUsedDirectionHint = SPersistanceManager.Instance.GetPersistedJSONValue(DIRECTION_POWERPS_USED_KEY, new JSONClass());
            if (levelsUsedDirectionHint.Count == 0)
            {
                // Add 0 & 1 levels for old users
                levelsUsedDirectionHint["0"].AsBool = true;
                levelsUsedDirectionHint["1"].AsBool = true;

                SPersistanceManager.Instance.Persist(DIRECTION_POWERPS_USED_KEY, levelsUsedDirectionHint);
            }
        }
        if (levelsUsedSpinHint == null)
        {
            levelsUsedSpinHint = SPersistanceManager.Instance.GetPersistedJSONValue(SPIN_POWERPS_USED_KEY, new JSONClass());
            if (levelsUsedSpinHint.Count == 0)
            {
                // Add 0 & 1 levels for old users
                levelsUsedSpinHint["0"].AsBool = true;
                levelsUsedSpinHint["1"].AsBool = true;

                SPersistanceManager.Instance.Persist(SPIN_POWERPS_USED_KEY, levelsUsedSpinHint);
            }
        }
    }

    private void InitPowerups()
    {
        // Each POWERUP_CHANGE_STATUS carries a type, an enabled flag and a second flag. IP1 starts
        // disabled because there is no shot to undo yet, and its second flag is true only for
        // non-challenge levels with Id 0 or 1.
        GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP1, false, (!ChallangeLevel && Level.Id < 2));
        // IP2 is enabled only outside challenges, when the level's shot has nonzero spin, and not
        // on level 1. Its second flag is true when this level id is already recorded in the spin
        // map.
        GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP2, !ChallangeLevel && (spinX != 0 || spinY != 0) && Level.Id != 1, (!ChallangeLevel && levelsUsedSpinHint[Level.Id.ToString()] != null));
        // IP3 is enabled on every non-challenge level. Its second flag is set the same way, from
        // the direction map.
        GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP3, !ChallangeLevel, (!ChallangeLevel && levelsUsedDirectionHint[Level.Id.ToString()] != null));
    }

    private void ChallangeFinished()
    {
        // Clears the static flag so that levels loaded afterwards are treated as normal ones.
        ChallangeLevel = false;
    }

    public void BallStopped(Ball ball, bool hasFell, int collisionsQuality)
    {
        // Ball tracking is delegated to BallsManager, which Start resets for this level.
        BallsManager.Instance.BallStopped(ball);
    }
    
    private void BallsMoved(Ball ball)
    {
        BallsManager.Instance.BallMoved(ball);
    }

    void Start()
    {
        // Start runs after Awake, so the hint maps and the spin values are ready for InitPowerups.
        scoreMultiplier.Reset();
        BallsManager.Instance.Reset();
        InitPowerups();

        playingStatus = PLAYING_STATUS_START;
        GlobalEventManager.Broadcast(GlobalEvent.PLAYING_STATUS_CHANGED, playingStatus);
        GlobalEventManager.Broadcast(GlobalEvent.GAME_HITS_UPDATED, numberOfHits);
    }

    private void BallsStopped()
    {
        // Checks run in order, so a pocketed cue ball beats a win. Pocketing the last object ball
        // together with the cue ball fails the level, while pocketing it on the final hit (hits at
        // 0) still wins, because the win test comes before the out-of-hits test.
        if (playingStatus == PLAYING_STATUS_BALLS_MOVING)
        {
            if (cueBallFell)
            {
                playingStatus = PLAYING_STATUS_FAILED;
                HandleLevelFailed("Cue ball fell");
            } else if (numberOfBallsToFinish == 0)
            {
                playingStatus = PLAYING_STATUS_WON;
                // A win does not finish the level here. LEVEL_FINISHED is sent by ScoringFinished
                // once the UI reports UI_SCORING_FINISHED.
                scoreMultiplier.CalculateExtras(numberOfHits);
            } else if (numberOfHits == 0)
            {
                playingStatus = PLAYING_STATUS_FAILED;
                HandleLevelFailed("Out Of Hits");
            } else
            {
                playingStatus = PLAYING_STATUS_WAITING_PLAYER;
                // Waiting for the next shot, so the IP1 undo is enabled again outside challenges.
                GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP1, !ChallangeLevel, (!ChallangeLevel && Level.Id < 2));
            }
        }

        GlobalEventManager.Broadcast(GlobalEvent.PLAYING_STATUS_CHANGED, playingStatus);
    }

    private void HandleLevelFailed(string failReason)
    {
        scoreMultiplier.CancelScore();
        // Challenge runs leave Level.Status and Level.Score untouched. Failures report -1 for both
        // score and remaining hits.
        if (!ChallangeLevel)
        {
            Level.Status = false;
            Level.Score = -1;
        }
        LevelStatus levelStatus = new LevelStatus(ChallangeLevel, false, -1, -1, failReason);
        GlobalEventManager.Broadcast(GlobalEvent.LEVEL_FINISHED, Level, levelStatus);
    }

    private void ScoringFinished()
    {
        // Acts only after a win. Any other state ignores the scoring-finished event.
        if (playingStatus == PLAYING_STATUS_WON)
        {
            scoreMultiplier.CancelScore();
            if (!ChallangeLevel)
            {
                Level.Status = true;
                Level.Score = scoreMultiplier.Score;
            }
            LevelStatus levelStatus = new LevelStatus(ChallangeLevel, true, scoreMultiplier.Score, numberOfHits, string.Empty);
            GlobalEventManager.Broadcast(GlobalEvent.LEVEL_FINISHED, Level, levelStatus);
        }
    }

    private void OnHitUsed(Vector3 direction, Vector3 spin, float powerPercent)
    {
        playingStatus = PLAYING_STATUS_BALLS_MOVING;
        GlobalEventManager.Broadcast(GlobalEvent.PLAYING_STATUS_CHANGED, playingStatus);
        
        // handle multiplier
        scoreMultiplier.ResetMultiplier();
        
        // The guard keeps the hit count from going below zero.
        if (numberOfHits > 0) {
            numberOfHits--;
            GlobalEventManager.Broadcast(GlobalEvent.GAME_HITS_UPDATED, numberOfHits);
        }

        // Undo stays disabled while balls move. BallsStopped re-enables it when play returns to
        // waiting.
        GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP1, false, (!ChallangeLevel && Level.Id < 2));

        if (firstHit)
        {
            // There was a really first hit to this Level, now we are going to SAVE it as stated and STARTED
            LevelStatus levelStatus = new LevelStatus(ChallangeLevel, false, -1, -1, "Level started, we didn't finish it");
            GlobalEventManager.Broadcast(GlobalEvent.LEVEL_STARTED, Level, levelStatus);

            firstHit = false;

            // After the first hit the spin and direction hints are turned off. The IP1 undo turns
            // them back on once the hit count returns to the budget.
            GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP2, false, (!ChallangeLevel && levelsUsedSpinHint[Level.Id.ToString()] != null));
            GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP3, false, (!ChallangeLevel && levelsUsedDirectionHint[Level.Id.ToString()] != null));
        }

        // The keys are copied because the loop removes entries, and changing a Dictionary while
        // enumerating it throws.
        List<GameObject> refencesBallKeys = new List<GameObject>(ballsPositions.Keys);
        
        foreach (GameObject reference in refencesBallKeys)
        {
            // A ball that is inactive at this point was pocketed on an earlier shot. Dropping it
            // means an undo can only bring back balls that fell during the last shot.
            if (reference.gameObject.activeSelf)
            {
                ballsPositions[reference] = reference.transform.position;
            } else
            {
                ballsPositions.Remove(reference);
            }
        }
        
        List<GameObject> refencesRackKeys = new List<GameObject>(racksPositions.Keys);
        
        foreach (GameObject reference in refencesRackKeys)
        {
            // The stored arrays are updated in place, so their entries stay the same objects.
            racksPositions[reference][0] = reference.transform.position;
            racksPositions[reference][1] = reference.transform.rotation.eulerAngles;
        }
    }

    private void OnBallFall(Ball ball, Vector3 position, Transform hole)
    {
        int number = ball.BallNumber;

        switch (number)
        {
            // A pocketed cue ball stops every tracked ball at once. The failure itself is decided
            // when ALL_BALLS_STOPPED reaches BallsStopped.
            case 0:
                cueBallFell = true;
                foreach (GameObject objRef in ballsPositions.Keys)
                {
                    Ball ballObj = objRef.GetComponent<Ball>();
                    ballObj.Stop();
                }
                break;
            default:
                // Any other number counts toward the win, and its pocket position goes to the
                // score multiplier.
                OneBallFell();
                scoreMultiplier.BallFell(position);
                break;
        }
    }

    private void OneBallFell()
    {
        // Clamped at zero, so extra fall events cannot drive the count negative.
        if (numberOfBallsToFinish > 0)
        {
            numberOfBallsToFinish--;
        }
    }

    private void TerminateLevel()
    {
        // Leaving after at least one hit is recorded as a failure with reason "Leave level".
        // Leaving before any hit only asks the UI to leave.
        if (!firstHit)
        {
            playingStatus = PLAYING_STATUS_FAILED;
            
            foreach (GameObject objRef in ballsPositions.Keys)
            {
                Ball ballObj = objRef.GetComponent<Ball>();
                ballObj.Stop();
            }
            scoreMultiplier.CancelScore();
            
            if(! ChallangeLevel){
                Level.Status = false;
                Level.Score = -1;
            }
            LevelStatus levelStatus = new LevelStatus(ChallangeLevel, false, -1, -1, "Leave level");
            GlobalEventManager.Broadcast(GlobalEvent.LEVEL_FINISHED, Level, levelStatus);
        } else
        {
            GlobalEventManager.Broadcast(GlobalEvent.UI_LEAVE_LEVEL);
        }
    }

    private void OnPowerUpClicked(PowerUp.PowerUpTypes type, String id, bool free)
    {
        switch (type)
        {
            // IP1 undoes the last shot. It stops every ball, re-enables and re-counts those
            // pocketed during it, and puts balls and racks back where they were when the shot was
            // taken.
            case PowerUp.PowerUpTypes.IP1:

                foreach (GameObject ball in ballsPositions.Keys)
                {
                    Ball ballObj = ball.GetComponent<Ball>();
                    ballObj.Stop();

                    if (!ball.gameObject.activeSelf)
                    {
                        scoreMultiplier.UndoBallFell();
                        ball.gameObject.SetActive(true);
                        numberOfBallsToFinish++;
                    }

                    ball.transform.position = ballsPositions[ball];
                }

                foreach (GameObject rack in racksPositions.Keys)
                {
                    rack.transform.position = racksPositions[rack][0];
                    rack.transform.rotation = Quaternion.Euler(racksPositions[rack][1]);
                }

                // Broadcasting ALL_BALLS_STOPPED also reaches this object's BallsStopped, which
                // re-judges only if the status is still BALLS_MOVING.
                GlobalEventManager.Broadcast(GlobalEvent.ALL_BALLS_STOPPED);
                BallsManager.Instance.Reset();

                GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP1, false, (!ChallangeLevel && Level.Id < 2));

                // Gives back the spent hit. With a budget of 3, one shot leaves 2, and undoing it
                // makes 3 again, which matches originalNumberOfHits.
                numberOfHits++;
                GlobalEventManager.Broadcast(GlobalEvent.GAME_HITS_UPDATED, numberOfHits);

                // Back at the starting layout, any hint already used is shown again and any unused
                // hint is offered again. firstHit stays false, so LEVEL_STARTED is not sent a
                // second time.
                if (numberOfHits == originalNumberOfHits)
                {
                    if (spinHintUsed)
                    {
                        GlobalEventManager.Broadcast(GlobalEvent.SET_SPIN_HELP, new Vector2(spinX, spinY));
                    } else
                    {
                        GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP2, spinX != 0 || spinY != 0, (!ChallangeLevel && levelsUsedSpinHint[Level.Id.ToString()] != null));
                    }

                    if (directionHintUsed)
                    {
                        cueBall.ShowDirectionHelpLine();
                    } else
                    {
                        GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP3, true, (!ChallangeLevel && levelsUsedDirectionHint[Level.Id.ToString()] != null));
                    }
                    cueBall.Reset();
                }

                break;
            case PowerUp.PowerUpTypes.IP2:
                spinHintUsed = true;
                // The level id is recorded and persisted only the first time the hint is used on
                // this level.
                if (levelsUsedSpinHint[Level.Id.ToString()] == null)
                {
                    levelsUsedSpinHint[Level.Id.ToString()].AsBool = true;

                    SPersistanceManager.Instance.Persist(SPIN_POWERPS_USED_KEY, levelsUsedSpinHint);
                }
                // The spin hint cannot be bought twice in one attempt, so its button is disabled
                // once used.
                GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP2, false, !ChallangeLevel);
                GlobalEventManager.Broadcast(GlobalEvent.SET_SPIN_HELP, new Vector2(spinX, spinY));
                GlobalEventManager.Broadcast(GlobalEvent.UI_SHOW_SPIN_PANEL);
                break;
            case PowerUp.PowerUpTypes.IP3:
                directionHintUsed = true;
                if (levelsUsedDirectionHint[Level.Id.ToString()] == null)
                {
                    levelsUsedDirectionHint[Level.Id.ToString()].AsBool = true;

                    SPersistanceManager.Instance.Persist(DIRECTION_POWERPS_USED_KEY, levelsUsedDirectionHint);
                }
                // The same pattern as IP2, but it reveals the direction line on the cue ball
                // instead of the spin panel.
                GlobalEventManager.Broadcast(GlobalEvent.POWERUP_CHANGE_STATUS, PowerUp.PowerUpTypes.IP3, false, !ChallangeLevel);
                cueBall.ShowDirectionHelpLine();
                break;
        }
    }

    void OnDestroy()
    {
        // Removes each listener added in Awake with the same type parameters, so events raised
        // after the level is destroyed no longer reach this instance.
        GlobalEventManager.RemoveListener<Ball, Vector3, Transform>(GlobalEvent.BALL_FELL, OnBallFall);
        GlobalEventManager.RemoveListener<Vector3, Vector3, float>(GlobalEvent.HIT_USED, OnHitUsed);
        GlobalEventManager.RemoveListener(GlobalEvent.ALL_BALLS_STOPPED, BallsStopped);
        GlobalEventManager.RemoveListener(GlobalEvent.TERMINATE_LEVEL, TerminateLevel);
        GlobalEventManager.RemoveListener<PowerUp.PowerUpTypes, String, bool>(GlobalEvent.UI_POWER_UP_CLICKED, OnPowerUpClicked);
        GlobalEventManager.RemoveListener<Ball>(GlobalEvent.BALL_MOVED, BallsMoved);
        GlobalEventManager.RemoveListener(GlobalEvent.UI_SCORING_FINISHED, ScoringFinished);
        GlobalEventManager.RemoveListener<Ball, bool, int>(GlobalEvent.BALL_STOPPED, BallStopped);
        GlobalEventManager.RemoveListener(GlobalEvent.RTG_CHALLANGE_FINISHED, ChallangeFinished);
    }
}

/// <summary>
/// Outcome payload sent with LEVEL_STARTED and LEVEL_FINISHED. Failed and just-started levels carry
/// -1 for Score and RemainingHits. A win carries the multiplier's score and the hits left.
/// </summary>
public class LevelStatus 
{
    public bool ChallangeLevel;
    public bool Status;
    public int Score;
    public int RemainingHits;
    public string FailReason;

    public LevelStatus(bool isChallangeLevel, bool status, int score, int remainingHits, string failReason)
    {
        ChallangeLevel = isChallangeLevel;
        Status = status;
        Score = score;
        RemainingHits = remainingHits;
        FailReason = failReason;
    }
}
