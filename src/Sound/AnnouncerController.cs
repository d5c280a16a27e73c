using System.Collections;
using UnityEngine;

namespace Sound {

  /// <summary>
  /// Plays the announcer's voice lines through the AudioSource on this object.
  /// </summary>
  [RequireComponent(typeof(AudioSource))]
  public class AnnouncerController : MonoBehaviour {

    public static AnnouncerController Current { get; private set; }

    // One clip per Announcement, in the enum's order.
    [SerializeField] AudioClip[] clips;

    AudioSource audioSource;

    void Awake() {
      // Set in Awake so other objects can use it from their Start.
      Current = this;
      audioSource = GetComponent<AudioSource>();
    }

    public void PlayClip(Announcement announcement) {
      // A new line cuts off the one playing.
      audioSource.clip = clips[(int)announcement];
      audioSource.Play();
    }

    public void PlayClipDelayed(Announcement announcement, float delaySeconds) {
      StartCoroutine(CoPlayClipDelayed(announcement, delaySeconds));
    }

    IEnumerator CoPlayClipDelayed(Announcement announcement, float delaySeconds) {
      yield return new WaitForSeconds(delaySeconds);
      PlayClip(announcement);
    }
  }
}
