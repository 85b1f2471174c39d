/*
 * Plays particle effects in answer to game events: a win burst, goal bursts at holes, a cue-strike
 * burst, and hit bursts for strong collisions. Each handler takes an instance from its pool, or
 * instantiates a new one under this object, then places it and starts PlayParticleOnce.
 * PlayParticleOnce tracks the instance as active for the system's duration and then hands it back
 * to the list it came from, if any. The win and cue-strike effects are single reused instances
 * rather than lists. When a scene loads, every instance still in its wait is switched off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FXManager : MonoBehaviour
{

    public ParticleSystem FX_Win;
    private ParticleSystem winPool;

    public ParticleSystem FX_Goal;
    private List <ParticleSystem> goalPool;

    public ParticleSystem FX_Cue_Stick_Hit;
    private ParticleSystem cueStickHitPool;

    public ParticleSystem FX_Ball_Ball_Hit;
    private List<ParticleSystem> ballBallHitPool;

    public ParticleSystem FX_Ball_Other_Hit;
    private List<ParticleSystem> ballOtherHitPool;

    /// <summary>
    /// Instances currently inside PlayParticleOnce's wait; OnLevelWasLoaded deactivates these.
    /// </summary>
    private List<ParticleSystem> activeParticleSystems;

    private void Awake()
    {
        // The cue-strike effect has one instance for the whole lifetime, so a new strike restarts
        // it at the new spot.
        cueStickHitPool = Instantiate(FX_Cue_Stick_Hit);
        cueStickHitPool.transform.SetParent(transform);

        goalPool = new List<ParticleSystem>();
        // Two goal instances are made up front; more are created on demand when both are in use.
        for (int i = 0; i < 2; i++)
        {
            var particleInstance = Instantiate(FX_Goal);
            particleInstance.transform.SetParent(transform);
            goalPool.Add(particleInstance);
        }

        ballBallHitPool = new List<ParticleSystem>();
        ballOtherHitPool = new List<ParticleSystem>();
        activeParticleSystems = new List<ParticleSystem>();
        GlobalEventManager.AddListener<int>(GlobalEvent.PLAYING_STATUS_CHANGED, OnLevelStatusChanged);
        GlobalEventManager.AddListener<Ball, Vector3, Transform>(GlobalEvent.BALL_FELL, OnBallFell);
        GlobalEventManager.AddListener<Transform, float, Vector3>(GlobalEvent.STICK_HIT_CUE_BALL, OnCueStickHit);
        GlobalEventManager.AddListener<float, Ball, ContactPoint>(GlobalEvent.BALLS_COLLIDED, OnBallsCollided);
        GlobalEventManager.AddListener<float, Ball, ContactPoint>(GlobalEvent.COLLIDED_WITH_OTHER, OnOtherCollision);
    }

    private void OnDestroy()
    {
        GlobalEventManager.RemoveListener<int>(GlobalEvent.PLAYING_STATUS_CHANGED, OnLevelStatusChanged);
        GlobalEventManager.RemoveListener<Ball, Vector3, Transform>(GlobalEvent.BALL_FELL, OnBallFell);
        GlobalEventManager.RemoveListener<Transform, float, Vector3>(GlobalEvent.STICK_HIT_CUE_BALL, OnCueStickHit);
        GlobalEventManager.RemoveListener<float, Ball, ContactPoint>(GlobalEvent.BALLS_COLLIDED, OnBallsCollided);
        GlobalEventManager.RemoveListener<float, Ball, ContactPoint>(GlobalEvent.COLLIDED_WITH_OTHER, OnOtherCollision);
    }

    private void OnLevelStatusChanged(int status)
    {
        if (status == LevelGameObject.PLAYING_STATUS_WON)
        {
            // The win effect is created on the first win and reactivated on later ones.
            if (winPool == null)
            {
                winPool = Instantiate(FX_Win);
                winPool.transform.SetParent(transform);
            }
            else
            {
                winPool.gameObject.SetActive(true);
            }

            StartCoroutine(PlayParticleOnce(winPool));
        }
    }

    private void OnBallFell(Ball ball, Vector3 position, Transform hole)
    {
        // Only balls other than number 0 that dropped into a hole produce a goal burst.
        if (hole != null && ball.BallNumber != 0)
        {
            ParticleSystem goalInstance;
            if (goalPool.Count == 0)
            {
                goalInstance = Instantiate(FX_Goal);
                goalInstance.transform.SetParent(transform);
            }
            else
            {
                // Taking from the front here and adding at the back in PlayParticleOnce makes the
                // list a queue, so the longest-idle instance is reused first.
                goalInstance = goalPool[0];
                goalPool.RemoveAt(0);
                goalInstance.gameObject.SetActive(true);
            }

            // The burst sits at floor height under the hole and takes the hole's local yaw while
            // keeping its own x and z tilt.
            goalInstance.transform.position = new Vector3(hole.position.x, 0f, hole.position.z);
            goalInstance.transform.rotation = Quaternion.Euler(
                goalInstance.transform.localEulerAngles.x,
                hole.transform.localEulerAngles.y, 
                goalInstance.transform.localEulerAngles.z);
            StartCoroutine(PlayParticleOnce(goalInstance, goalPool));
        }
    }

    private void OnCueStickHit(Transform targetTransform, float velocity, Vector3 direction)
    {
        cueStickHitPool.gameObject.SetActive(true);
        // Steps back from the target's centre against the shot by half its x scale. For a target
        // at (0,0,0) with scale 1 and direction (0,0,2), the effect lands at (0,0,-0.5) facing +z.
        cueStickHitPool.transform.position = targetTransform.position - direction.normalized * targetTransform.localScale.x /2f;
        cueStickHitPool.transform.rotation = Quaternion.LookRotation(direction);
        StartCoroutine(PlayParticleOnce(cueStickHitPool));
    }

    private void OnBallsCollided(float force, Ball ball, ContactPoint contactPoint)
    {
        // Only impacts with force above 100000 show a ball-on-ball burst; weaker ones are ignored.
        if (force > 100000)
        {
            ParticleSystem ballBallHitInstance;
            if (ballBallHitPool.Count == 0)
            {
                ballBallHitInstance = Instantiate(FX_Ball_Ball_Hit);
                ballBallHitInstance.transform.SetParent(transform);
            }
            else
            {
                ballBallHitInstance = ballBallHitPool[0];
                ballBallHitPool.RemoveAt(0);
                ballBallHitInstance.gameObject.SetActive(true);
            }

            ballBallHitInstance.transform.position = contactPoint.point;

            StartCoroutine(PlayParticleOnce(ballBallHitInstance, ballBallHitPool));
        }
    }

    private void OnOtherCollision(float force, Ball ball, ContactPoint contactPoint)
    {
        // Hits against anything other than a ball use a lower threshold, 58000.
        if (force > 58000)
        {
            ParticleSystem ballOtherHitInstance;
            if (ballOtherHitPool.Count == 0)
            {
                ballOtherHitInstance = Instantiate(FX_Ball_Other_Hit);
                ballOtherHitInstance.transform.SetParent(transform);
            }
            else
            {
                ballOtherHitInstance = ballOtherHitPool[0];
                ballOtherHitPool.RemoveAt(0);
                ballOtherHitInstance.gameObject.SetActive(true);
            }

            ballOtherHitInstance.transform.position = contactPoint.point;

            StartCoroutine(PlayParticleOnce(ballOtherHitInstance, ballOtherHitPool));
        }
    }

    /// <summary>
    /// Waits the system's duration, then returns the instance to pool if one was given. Instances
    /// without a pool (win, cue strike) stay where they are until reused. The instance is not
    /// deactivated here, only dropped from the active list.
    /// </summary>
    private IEnumerator PlayParticleOnce(ParticleSystem particleSys, List<ParticleSystem> pool = null)
    {
        activeParticleSystems.Add(particleSys);
        particleSys.Play();
        yield return new WaitForSeconds(particleSys.duration);
        activeParticleSystems.Remove(particleSys);

        if (pool != null)
        {
            pool.Add(particleSys);
        }
    }

    private void OnLevelWasLoaded(int levelId)
    {
        foreach (ParticleSystem ps in activeParticleSystems)
        {
            ps.gameObject.SetActive(false);
        }
    }
}
