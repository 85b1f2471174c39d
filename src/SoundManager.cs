/*
 * Turns gameplay and UI events from GlobalEventManager into sound effects and music. Collision and
 * cue-hit handlers pick a soft, medium or hard clip list by comparing the reported velocity
 * against inspector thresholds, then play one of that list's first three clips at random. Effects
 * go through PlayEffectSound and stings through PlayMXSound, which check the persisted sound and
 * music flags before PlaySound either attaches a short-lived source to a transform or plays an
 * overlay clip at the main camera. Two looping sources carry menu and in-game music; they are
 * created lazily and switched on scene loads, when the loading screen hides and when settings
 * change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
    /// <summary>
    /// Each group of three thresholds is compared with strict greater-than from hard down to soft,
    /// so hard should be the largest; a speed at or below the soft value plays nothing.
    /// </summary>
    [Header("Cue velocity (Px/Sec)")]
    public float cue_softs_threashold;
    public float cue_mediums_threashold;
    public float cue_hards_threashold;
    [Header("Ball velocity (Px/Sec)")]
    public float ball_softs_threashold;
    public float ball_mediums_threashold;
    public float ball_hards_threashold;
    [Header("Ball vs Wall velocity (Px/Sec)")]
    public float ballwall_softs_threashold;
    public float ballwall_mediums_threashold;
    public float ballwall_hards_threashold;
    [Header("SX_Clips")]
    public AudioClip sx_ui_select_01;
    public AudioClip sx_ui_textin_01;
    public AudioClip sx_ui_textout_01;
    public AudioClip sx_ui_score_gain_loop_01;
    public AudioClip sx_win_star_a_01;
    public AudioClip mx_sti_1star;
    public AudioClip sx_win_star_b_01;
    public AudioClip mx_sti_2star;
    public AudioClip sx_win_star_c_01;
    public AudioClip mx_sti_3star;
    public AudioClip sx_wheel_spin_01;
    public AudioClip sx_wheel_itemwin_01;
    public AudioClip sx_lose_01;
    public AudioClip mx_sti_gameover;

    public AudioClip sx_win_fireworks_01;

    public AudioClip sx_powerup_enable_01;
    /// <summary>
    /// Each list is indexed by GetRandomIndex, so any list a handler can pick needs at least three
    /// clips.
    /// </summary>
    [Header("SX_Cue_Impact_Ball")]
    public List<AudioClip> sx_cue_impact_ball_softs = new List<AudioClip>();
    public List<AudioClip> sx_cue_impact_ball_mediums = new List<AudioClip>();
    public List<AudioClip> sx_cue_impact_ball_hards = new List<AudioClip>();
    [Header("SX_Ball_Impact_Ball")]
    public List<AudioClip> sx_ball_impact_ball_softs = new List<AudioClip>();
    public List<AudioClip> sx_ball_impact_ball_mediums = new List<AudioClip>();
    public List<AudioClip> sx_ball_impact_ball_hards = new List<AudioClip>();
    [Header("Sx_Ball_impact_wall")]
    public List<AudioClip> sx_ball_impact_wall_softs = new List<AudioClip>();
    public List<AudioClip> sx_ball_impact_wall_mediums = new List<AudioClip>();
    public List<AudioClip> sx_ball_impact_wall_hards = new List<AudioClip>();
    [Header("Sx_Ball_Scored")]
    public List<AudioClip> sx_ball_scores = new List<AudioClip>();
    [Header("Firework")]
    public List<AudioClip> sx_ball_fireworks = new List<AudioClip>();

    //MXClips
    public AudioClip ambient_music;

    public AudioClip mx_amb_mainmenu;

    /// <summary>
    /// 1 means effects are enabled and any other value mutes them; loaded in Awake and rewritten by
    /// SoundSettingsChanged.
    /// </summary>
    private int soundOnOff;

    /// <summary>
    /// Same convention as soundOnOff but for music stings and ambient tracks, persisted under its
    /// own key.
    /// </summary>
    private int musicOnOff;

    /// <summary>
    /// Created on first use by PlayScoreGainLoop and kept afterwards so StopScoreGainLoop can reach
    /// it.
    /// </summary>
    private AudioSource scoreGainedAudioSource;
    /// <summary>
    /// Both ambient sources live on this object and are made by InitializeAudioSources; every
    /// method that touches them calls it first or checks for null.
    /// </summary>
    private AudioSource ambientAudioSource;
    private AudioSource ambientMenuAudioSource;

    private System.Random rand = new System.Random();

    /// <summary>
    /// Each listener registered here has a matching RemoveListener in OnDestroy with the same
    /// generic signature, so adding an event means updating both.
    /// </summary>
    private void Awake() {

        GlobalEventManager.AddListener<float, Ball, ContactPoint>(GlobalEvent.BALLS_COLLIDED, HandleBallsCollisions);

        GlobalEventManager.AddListener<Transform, float, Vector3>(GlobalEvent.STICK_HIT_CUE_BALL, CueBallPushed);

        GlobalEventManager.AddListener(GlobalEvent.PLAY_SCORE_GAINED_SOUND, PlayScoreGainLoop);

        GlobalEventManager.AddListener(GlobalEvent.STOP_SCORE_GAINED_SOUND, StopScoreGainLoop);

        GlobalEventManager.AddListener<float, Ball, ContactPoint>(GlobalEvent.COLLIDED_WITH_OTHER, HandleWallCollisions);

        GlobalEventManager.AddListener(GlobalEvent.TRANSFORM_CLICKED, TransformClicked);

        GlobalEventManager.AddListener<Ball, Vector3, Transform>(GlobalEvent.BALL_FELL, HandleBallFell);

        GlobalEventManager.AddListener(GlobalEvent.POPUP_APPEARED, TextAppeared);

        GlobalEventManager.AddListener(GlobalEvent.POPUP_DISAPPEARED, TextDisappeard);

        GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, LevelFinished);

        GlobalEventManager.AddListener(GlobalEvent.SPIN_PHYSICALLY_TAKEN, Spined);

        GlobalEventManager.AddListener<PrizesEnum>(GlobalEvent.COLLECT_SPIN_PRIZE, PrizeCollected);

        // When no value is stored the default 1 applies, so sound and music start enabled.
        soundOnOff = SPersistanceManager.Instance.GetPersistedIntValue(PersistanceConstants.SOUND_ON_OFF_KEY,
                                                                       1);

        musicOnOff = SPersistanceManager.Instance.GetPersistedIntValue(PersistanceConstants.MUSICS_ON_OFF_KEY,
                                                                       1);

        GlobalEventManager.AddListener<bool>(GlobalEvent.SOUND_SETTINGS_CHANGED, SoundSettingsChanged);

        GlobalEventManager.AddListener<bool>(GlobalEvent.MUSIC_SETTINGS_CHANGED, MusicSettingsChanged);

        GlobalEventManager.AddListener(GlobalEvent.UI_LOADINGUI_HIDDEN, LoadingUIFinished);

        GlobalEventManager.AddListener<int>(GlobalEvent.PLAYING_STATUS_CHANGED, OnLevelStatusChanged);

        GlobalEventManager.AddListener<PowerUp.PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED,
                                                                           OnPowerUpClicked);
    }

    private void OnDestroy() {
        GlobalEventManager.RemoveListener<float, Ball, ContactPoint>(GlobalEvent.BALLS_COLLIDED, HandleBallsCollisions);

        GlobalEventManager.RemoveListener<Transform, float, Vector3>(GlobalEvent.STICK_HIT_CUE_BALL, CueBallPushed);

        GlobalEventManager.RemoveListener(GlobalEvent.PLAY_SCORE_GAINED_SOUND, PlayScoreGainLoop);

        GlobalEventManager.RemoveListener(GlobalEvent.STOP_SCORE_GAINED_SOUND, StopScoreGainLoop);

        GlobalEventManager.RemoveListener<float, Ball, ContactPoint>(
            GlobalEvent.COLLIDED_WITH_OTHER,
            HandleWallCollisions);

        GlobalEventManager.RemoveListener(GlobalEvent.TRANSFORM_CLICKED, TransformClicked);

        GlobalEventManager.RemoveListener<Ball, Vector3, Transform>(GlobalEvent.BALL_FELL, HandleBallFell);

        GlobalEventManager.RemoveListener(GlobalEvent.POPUP_APPEARED, TextAppeared);

        GlobalEventManager.RemoveListener(GlobalEvent.POPUP_DISAPPEARED, TextDisappeard);

        GlobalEventManager.RemoveListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, LevelFinished);

        GlobalEventManager.RemoveListener(GlobalEvent.SPIN_PHYSICALLY_TAKEN, Spined);

        GlobalEventManager.RemoveListener<PrizesEnum>(GlobalEvent.COLLECT_SPIN_PRIZE, PrizeCollected);

        GlobalEventManager.RemoveListener<bool>(GlobalEvent.SOUND_SETTINGS_CHANGED, SoundSettingsChanged);

        GlobalEventManager.RemoveListener<bool>(GlobalEvent.MUSIC_SETTINGS_CHANGED, MusicSettingsChanged);

        GlobalEventManager.RemoveListener(GlobalEvent.UI_LOADINGUI_HIDDEN, LoadingUIFinished);

        GlobalEventManager.RemoveListener<int>(GlobalEvent.PLAYING_STATUS_CHANGED, OnLevelStatusChanged);

        GlobalEventManager.RemoveListener<PowerUp.PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED,
                                                                              OnPowerUpClicked);
    }

    /// <summary>
    /// Next(0, 3) excludes its upper bound, so the result is 0, 1 or 2 with equal chance.
    /// </summary>
    private int GetRandomIndex() {
        int res = rand.Next(0, 3);

        if (res > 2) {
            res = 2;
        }

        return res;
    }

    /// <summary>
    /// Classifies a cue-ball hit; e.g. with soft 100, medium 300 and hard 600, a speed of 450 fails
    /// the hard test, passes the medium one and returns the medium list, while 80 returns null.
    /// </summary>
    private List<AudioClip> GetThreasholdList(float velocityMag) {
        if (velocityMag > cue_hards_threashold) {
            return sx_cue_impact_ball_hards;
        }
        if (velocityMag > cue_mediums_threashold) {
            return sx_cue_impact_ball_mediums;
        }
        if (velocityMag > cue_softs_threashold) {
            return sx_cue_impact_ball_softs;
        }
        return null;
    }

    /// <summary>
    /// Same ladder as GetThreasholdList but with the ball-versus-ball thresholds; null means the
    /// impact is too soft to be heard.
    /// </summary>
    private List<AudioClip> GetBallsThreasholdList(float velocityMag) {
        if (velocityMag > ball_hards_threashold) {
            return sx_ball_impact_ball_hards;
        }
        if (velocityMag > ball_mediums_threashold) {
            return sx_ball_impact_ball_mediums;
        }
        if (velocityMag > ball_softs_threashold) {
            return sx_ball_impact_ball_softs;
        }
        return null;
    }

    /// <summary>
    /// Unlike the ball handlers this returns early instead of producing null, so toUse always holds
    /// a list at the play call.
    /// </summary>
    private void HandleWallCollisions(float force, Ball ball, ContactPoint contactPoint) {
        List<AudioClip> toUse = null;

        if (force > ballwall_hards_threashold) {
            toUse = sx_ball_impact_wall_hards;
        } else if (force > ballwall_mediums_threashold) {
            toUse = sx_ball_impact_wall_mediums;
        } else if (force > ballwall_softs_threashold) {
            toUse = sx_ball_impact_wall_softs;
        } else {
            return;
        }

        PlayEffectSound(toUse[GetRandomIndex()], ball.transform);
    }

    private void HandleBallsCollisions(float force, Ball ball, ContactPoint contactPoint) {
        List<AudioClip> toUse = null;
        // Ball number 0 is treated as the cue ball and uses the cue thresholds and clips; every
        // other number uses the ball lists.
        if (ball.BallNumber == 0) {
            toUse = GetThreasholdList(force);
        } else {
            toUse = GetBallsThreasholdList(force);
        }

        if (toUse != null) {
            PlayEffectSound(toUse[GetRandomIndex()], ball.transform);
        }
    }

    /// <summary>
    /// The hit speed is graded with the ball-versus-ball thresholds and clip lists, and the sound
    /// is attached to the struck transform.
    /// </summary>
    private void CueBallPushed(Transform targetTransform, float velocity, Vector3 direction) {
        List<AudioClip> from = GetBallsThreasholdList(velocity);
        if (from != null) {
            PlayEffectSound(from[GetRandomIndex()], targetTransform);
        }
    }

    /// <summary>
    /// Only the sound flag gates this loop. The source is created once as a 2D source (spatialBlend
    /// 0), and later calls restart it only when it has stopped, so repeated events never stack
    /// copies.
    /// </summary>
    private void PlayScoreGainLoop() {
        if (soundOnOff != 1) {
            return;
        }
        if (scoreGainedAudioSource == null) {
            scoreGainedAudioSource = gameObject.AddComponent<AudioSource>();
            scoreGainedAudioSource.clip = sx_ui_score_gain_loop_01;
            scoreGainedAudioSource.spatialBlend = 0f;
            scoreGainedAudioSource.Play();
        } else {
            if (!scoreGainedAudioSource.isPlaying) {
                scoreGainedAudioSource.Play();
            }
        }
    }

    /// <summary>
    /// Before the first PlayScoreGainLoop there is no source, so a stop event does nothing.
    /// </summary>
    private void StopScoreGainLoop() {
        if (scoreGainedAudioSource != null) {
            scoreGainedAudioSource.Stop();
        }
    }

    private void TransformClicked() {
        PlayEffectSound(sx_ui_select_01, null);
    }

    /// <summary>
    /// The score clip plays for every pocketed ball; the fireworks clip is added only when the ball
    /// number is not 0.
    /// </summary>
    private void HandleBallFell(Ball ball, Vector3 location, Transform hole) {
        PlayEffectSound(sx_ball_scores[GetRandomIndex()], null);
        if (ball.BallNumber != 0) {
            PlayEffectSound(sx_ball_fireworks[GetRandomIndex()], null);
        }
    }

    private void TextAppeared() {
        PlayEffectSound(sx_ui_textin_01, null);
    }

    private void TextDisappeard() {
        PlayEffectSound(sx_ui_textout_01, null);
    }

    /// <summary>
    /// A won level plays the star clip and sting matching level.Stars, and a star count outside 1
    /// to 3 falls through the switch silently; a lost level plays the lose clip and the game-over
    /// sting.
    /// </summary>
    private void LevelFinished(LevelEntity level, LevelStatus levelStatus) {
        if (levelStatus.Status) {
            switch (level.Stars) {
                case 1:
                    PlayEffectSound(sx_win_star_a_01, null);
                    PlayMXSound(mx_sti_1star, null);
                    break;
                case 2:
                    PlayEffectSound(sx_win_star_b_01, null);
                    PlayMXSound(mx_sti_2star, null);
                    break;
                case 3:
                    PlayEffectSound(sx_win_star_c_01, null);
                    PlayMXSound(mx_sti_3star, null);
                    break;
            }
        } else {
            PlayEffectSound(sx_lose_01, null);
            PlayMXSound(mx_sti_gameover, null);
        }
    }

    private void Spined() {
        PlayEffectSound(sx_wheel_spin_01, null);
    }

    private void PrizeCollected(PrizesEnum prize) {
        PlayEffectSound(sx_wheel_itemwin_01, null);
    }

    /// <summary>
    /// Effects respect only soundOnOff and stings only musicOnOff, so muting one leaves the other
    /// audible.
    /// </summary>
    private void PlayEffectSound(AudioClip clip, Transform objectToAttachTheAudioSourceTo) {
        if (soundOnOff != 1) {
            return;
        }
        PlaySound(clip, objectToAttachTheAudioSourceTo);
    }

    private void PlayMXSound(AudioClip clip, Transform objectToAttachTheAudioSourceTo) {
        if (musicOnOff != 1) {
            return;
        }
        PlaySound(clip, objectToAttachTheAudioSourceTo);
    }

    /// <summary>
    /// Attached sounds add a new AudioSource to the target object on every call, removed when its
    /// clip ends.
    /// </summary>
    private void PlaySound(AudioClip clip, Transform objectToAttachTheAudioSourceTo) {
        // A non-null transform gets a new AudioSource on each call, so overlapping hits on the
        // same ball each play in full.
        if (objectToAttachTheAudioSourceTo != null) {
            AudioSource source = objectToAttachTheAudioSourceTo.gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            // spatialBlend 1 makes the source 3D, but with a minimum distance of 20000 any
            // listener is inside full-volume range; the max distance sits just above it.
            source.spatialBlend = 1f;
            source.volume = 1f;
            //don't use full 3DSound effect, just keep it equal volume all over the place
            source.minDistance = 20000f;
            source.maxDistance = 20001f;
            source.Play();
            // Removes the component once the clip length has elapsed, so added sources do not pile
            // up on the target.
            Destroy(source, clip.length);
        } else {
            //Play sound that is not attached to specific point, means an overlay type sound
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
        }
    }

    /// <summary>
    /// Creates the sources if no scene load has yet. The level scene gets the in-game track and
    /// any other scene gets the menu track.
    /// </summary>
    public void PlayAmbientMusic() {
        // Unlike OnLevelWasLoaded and LoadingUIFinished, this does not check musicOnOff;
        // MusicSettingsChanged calls it only after setting the flag to 1.
        InitializeAudioSources();
        string loadedlevelname = Application.loadedLevelName;
        // Stopping the other track before starting this one keeps a single ambient source audible,
        // and the isPlaying check avoids restarting a track that is already running.
        if (loadedlevelname != GameProperties.LEVEL_SCENE) {
            ambientAudioSource.Stop();
            if (!ambientMenuAudioSource.isPlaying) {
                ambientMenuAudioSource.Play();
            }
        } else {
            ambientMenuAudioSource.Stop();
            if (!ambientAudioSource.isPlaying) {
                ambientAudioSource.Play();
            }
        }
    }

    /// <summary>
    /// The null checks let this run before InitializeAudioSources has created any source.
    /// </summary>
    public void StopAmbientMusic() {
        if (ambientAudioSource != null) {
            ambientAudioSource.Stop();
        }
        if (ambientMenuAudioSource != null) {
            ambientMenuAudioSource.Stop();
        }
    }

    /// <summary>
    /// Unity calls this after each scene load. Outside the level scene it switches to the menu
    /// track; in the level scene nothing starts here, and the in-game track is started by
    /// LoadingUIFinished.
    /// </summary>
    private void OnLevelWasLoaded(int levelId) {
        InitializeAudioSources();

        if (musicOnOff == 1) {
            string loadedlevelname = Application.loadedLevelName;
            if (loadedlevelname != GameProperties.LEVEL_SCENE) {
                ambientAudioSource.Stop();
                if (!ambientMenuAudioSource.isPlaying) {
                    ambientMenuAudioSource.Play();
                }
            }
        }
    }

    /// <summary>
    /// Each source is created once, set to loop and given its clip; later calls only fill in a
    /// source that is still null.
    /// </summary>
    private void InitializeAudioSources() {
        if (ambientAudioSource == null) {
            ambientAudioSource = gameObject.AddComponent<AudioSource>();
            ambientAudioSource.loop = true;
            ambientAudioSource.clip = ambient_music;
        }
        if (ambientMenuAudioSource == null) {
            ambientMenuAudioSource = gameObject.AddComponent<AudioSource>();
            ambientMenuAudioSource.loop = true;
            ambientMenuAudioSource.clip = mx_amb_mainmenu;
        }
    }

    /// <summary>
    /// When music is enabled, starts the in-game track and silences the menu track, whatever scene
    /// is loaded.
    /// </summary>
    private void LoadingUIFinished() {
        InitializeAudioSources();

        if (musicOnOff == 1) {
            if (!ambientAudioSource.isPlaying) {
                ambientAudioSource.Play();
            }
            ambientMenuAudioSource.Stop();
        }
    }

    /// <summary>
    /// The flag is updated at once, so the next effect already honours it, and it is persisted as 1
    /// or 0.
    /// </summary>
    private void SoundSettingsChanged(bool newValue) {
        soundOnOff = newValue ? 1 : 0;
        SPersistanceManager.Instance.Persist(PersistanceConstants.SOUND_ON_OFF_KEY, soundOnOff);
    }

    /// <summary>
    /// Turning music on picks the track for the current scene through PlayAmbientMusic, and turning
    /// it off stops both ambient sources; either way the new flag is persisted.
    /// </summary>
    private void MusicSettingsChanged(bool newValue) {
        if (newValue) {
            musicOnOff = 1;
            PlayAmbientMusic();
        } else {
            musicOnOff = 0;
            StopAmbientMusic();
        }
        SPersistanceManager.Instance.Persist(PersistanceConstants.MUSICS_ON_OFF_KEY, musicOnOff);
    }

    /// <summary>
    /// Only the won status plays the fireworks clip; other statuses are ignored.
    /// </summary>
    private void OnLevelStatusChanged(int status) {
        if (status == LevelGameObject.PLAYING_STATUS_WON) {
            PlayEffectSound(sx_win_fireworks_01, null);
        }
    }

    /// <summary>
    /// Every power-up click plays the same clip; type, id and free are not used.
    /// </summary>
    private void OnPowerUpClicked(PowerUp.PowerUpTypes type, string id, bool free) {
        PlayEffectSound(sx_powerup_enable_01, null);
    }
}
