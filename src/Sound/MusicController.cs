/*
 * Plays named music tracks through one persistent AudioSource, while an Animator drives pitch
 * slides between Zero, Half and Full. PlayTrack either resumes the active track or starts
 * CoPlayTrack, which waits, may slide pitch to zero, then swaps QueuedTrack into ActiveTrack and
 * plays it. QueueTrack waits for the current clip to end before calling PlayTrack. PlayMusic is
 * kept in PlayerPrefs and forces pitch to Zero while off.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sound {

  public class MusicController : MonoBehaviour {

    /// <summary>
    /// Cast to int for the animator's "pitch" integer: Zero is 0, Half 1, Full 2.
    /// </summary>
    public enum Pitch {
      Zero,
      Half,
      Full
    }

    public static MusicController Current { get; private set; }
    public bool PlayMusic {
      get => _playMusic;
      set {
        _playMusic = value;
        PlayerPrefs.SetInt(_musicPrefName, value ? 1 : 0);
        PlayerPrefs.Save();
        OnMusicActiveUpdate?.Invoke(value);
      }
    }
    public event System.Action<bool> OnMusicActiveUpdate;

    public AudioSource audioSource;
    [SerializeField] Animator _animator;

    public List<TrackData> tracks;
    public Pitch CurrentPitch { get; private set; }
    public TrackData ActiveTrack { get; private set; }
    public TrackData QueuedTrack { get; private set; }
    public float MasterVolume { get; set; }

    const string _musicPrefName = "PlayMusic";
    const float _wholeSlideDuration = 0.75f;
    const float _halfSlideDuration = 0.4f;
    bool _playMusic;
    IEnumerator trackQueuer;
    IEnumerator fadeRoutine;
    IEnumerator playRoutine;

    void Awake() {
      // The first instance becomes Current and survives scene loads; any later copy destroys its
      // own GameObject.
      if (Current == null) {
        Current = this;
        DontDestroyOnLoad(gameObject);
      } else if (Current != this) {
        Destroy(gameObject);
      }
      SetFromPlayerPrefs();
      MasterVolume = 1;
    }

    void SetFromPlayerPrefs() {
      // A stored value above zero means on; with no key yet, the setter below stores and announces
      // the default of true.
      if (PlayerPrefs.HasKey(_musicPrefName)) {
        _playMusic = PlayerPrefs.GetInt(_musicPrefName) > 0;
        return;
      }
      // first time offer music
      PlayMusic = true;
    }

    public void PlayTrack(string trackName, bool fadeOut = false,
                          bool fadeIn = false, Pitch pitch = Pitch.Full,
                          float delay = 0) {
      // A pending queued track would otherwise interrupt this one when it ends.
      if (trackQueuer != null) {
        StopCoroutine(trackQueuer);
        trackQueuer = null;
      }
      var track = TrackByName(trackName);
      // An unknown name yields null, which equals ActiveTrack when nothing is active. Either way a
      // matching track is not restarted; it is only resumed if stopped, with a running fade
      // stopped and its volume and looping put back.
      if (track == ActiveTrack) {
        if (fadeRoutine != null) {
          StopCoroutine(fadeRoutine);
          fadeRoutine = null;
        }
        if (track != null) {
          audioSource.volume = track.volume * MasterVolume;
          audioSource.loop = track.shouldLoop;
        }
        EnsureTrackIsPlaying(pitch);
        return;
      }
      // An earlier call still waiting out its delay or fade-out gives way to this one.
      if (playRoutine != null) {
        StopCoroutine(playRoutine);
      }
      playRoutine = CoPlayTrack(track, fadeOut, fadeIn, pitch, delay);
      StartCoroutine(playRoutine);
    }

    public void QueueTrack(string track) {
      if (trackQueuer != null) {
        StopCoroutine(trackQueuer);
      }
      trackQueuer = CoQueueTrack(track);
      StartCoroutine(trackQueuer);
    }

    /// <summary>
    /// Looping is turned off so the current clip runs to its end; it is polled every half second
    /// until it stops, then the queued track plays.
    /// </summary>
    IEnumerator CoQueueTrack(string track) {
      var wait = new WaitForSeconds(.5f);
      audioSource.loop = false;
      while (audioSource.isPlaying) {
        yield return wait;
      }
      // Cleared first because PlayTrack stops any non-null trackQueuer, which is this routine.
      trackQueuer = null;
      PlayTrack(track);
    }

    string[][] waveTracks = new string[][] {
      new string[] { "VecWars_Stage1_Wave1_Full", "VecWars_Stage2_Wave1_Full", 
                     "VecWars_Stage3_Wave1_Full" },
      new string[] { "VecWars_Stage1_Wave2_Full", "VecWars_Stage2_Wave2_Full",
                     "VecWars_Stage3_Wave2_Full" },
      new string[] { "VecWars_Stage1_Wave3_Full", "VecWars_Stage2_Wave3_Full",
                     "VecWars_Stage3_Wave3_Full" },
      new string[] { "VecWars_Stage1_BossWave_Full", "VecWars_Stage2_BossWave_Full",
                     "VecWars_Stage3_BossWave_Full" },
    };
    /// <summary>
    /// Row cycles each level and column every four levels: level 6 gives [1][1],
    /// VecWars_Stage2_Wave2_Full; level 13 wraps to [0][0]. Level 0 or below gives a negative index
    /// and throws.
    /// </summary>
    public string SelectLevelTrack(int level) {
      int stage = (level - 1) % 4;
      int wave = ((level - 1) / 4) % 3;
      return waveTracks[stage][wave];
    }

    public void SlideCurrentTrackPitch(Pitch pitch, bool slideInstantly = false) {
      // While music is off every slide goes to Zero, whatever was asked.
      pitch = PlayMusic ? pitch : Pitch.Zero;
      _animator.SetInteger("pitch", (int)pitch);
      CurrentPitch = pitch;
      // A leftover instant trigger is cleared, and only a slide to Full can be instant.
      _animator.ResetTrigger("instant");
      if (slideInstantly && pitch == Pitch.Full) {
        _animator.SetTrigger("instant");
      }
    }

    void EnsureTrackIsPlaying(Pitch targetPitch) {
      // Only a stopped source is restarted, jumping straight to the target pitch when that is
      // Full.
      if (!audioSource.isPlaying) {
        SlideCurrentTrackPitch(targetPitch, true);
        audioSource.Play();        
      }
    }

    IEnumerator CoPlayTrack(TrackData track, bool fadeOut, bool fadeIn,
                            Pitch targetPitch, float startDelay) {
      // Set before the delay. A later PlayTrack during the wait stops this routine and queues its
      // own track.
      QueuedTrack = track;

      if (startDelay > 0) {
        yield return new WaitForSeconds(startDelay);
      }
      if (fadeOut && CurrentPitch != Pitch.Zero) {
        // The wait is 0.75 s when sliding down from Full and 0.4 s from Half.
        float duration = CurrentPitch == Pitch.Full ? _wholeSlideDuration : _halfSlideDuration;
        SlideCurrentTrackPitch(Pitch.Zero);
        yield return new WaitForSeconds(duration);
      }

      SwapInQueuedTrack();
      // Without fade-in, a Full target is reached at once; other pitches still slide.
      SlideCurrentTrackPitch(targetPitch, !fadeIn);

      audioSource.Play();
    }

    TrackData TrackByName(string trackName) {
      // The first track whose clip name matches wins; no match gives null.
      return tracks.FirstOrDefault(t => t.clip.name == trackName);
    }

    void SwapInQueuedTrack() {
      ActiveTrack = QueuedTrack;
      if (ActiveTrack != null) {
        audioSource.clip = ActiveTrack.clip;
        audioSource.volume = ActiveTrack.volume * MasterVolume;
        audioSource.loop = ActiveTrack.shouldLoop;
      }
      QueuedTrack = null;
    }

    public void FadeOut(float time) {
      fadeRoutine = FadeOutCo(time);
      StartCoroutine(fadeRoutine);
    }

    IEnumerator FadeOutCo(float time) {
      float elapsed = 0;
      float lerp = 0;
      float startVolume = audioSource.volume;
      // Volume falls linearly from its start to 0 over time seconds: from 0.8 with time 2, it is
      // 0.4 after 1 s. Lerp clamps, so a time of 0 silences after one frame.
      while (lerp < 1) {
        yield return null;
        elapsed += Time.deltaTime;
        lerp = elapsed / time;
        audioSource.volume = Mathf.Lerp(startVolume, 0, lerp);
      }
    }
  }

  [System.Serializable]
  public class TrackData {
    public AudioClip clip;
    public bool shouldLoop;
    public float delay;
    public float pitch = 1;
    public float volume = 1;
  }
}
