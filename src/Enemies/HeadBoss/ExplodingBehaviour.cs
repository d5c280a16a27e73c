/*
 * Plays the head boss's death sequence. On enable it grabs the second LineAnimation, records the
 * current position, and starts a timed routine. While that routine runs, FixedUpdate shakes the
 * boss around the recorded spot. The routine opens and frees the eyes, flashes the lines while
 * scattering small explosions, and then ends with a large explosion, gibbing, and a handoff to
 * LandingBehaviour before the object goes back to the pool.
 */
using Assets.Scripts.Anim;
using Assets.Scripts.Audio;
using Assets.Scripts.Game;
using Assets.Scripts.Rendering;
using Assets.Scripts.Utility;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Enemies.HeadBoss
{
  [RequireComponent(typeof(LandingBehaviour))]
  [RequireComponent(typeof(LineGroup))]
  public class ExplodingBehaviour : MonoBehaviour
  {
    private static readonly float EXPLOSION_TIME = 4f;

    [SerializeField]
    string smallExplosionPrefab;

    [SerializeField]
    string largeExplosionPrefab;

    [SerializeField]
    private GameObject[] eyes;

    [SerializeField]
    private AudioClip dyingSound;

    LineAnimation eyeAnim;
    private Vector3 originalPos;
    public void OnEnable()
    {
      var anims = GetComponents<LineAnimation>();
      // Index 1 means the object must carry at least two LineAnimation components.
      eyeAnim = anims[1];
      originalPos = transform.position;
      StartCoroutine(ExplodingRoutine());
    }

    public void FixedUpdate()
    {
      // The jitter is built from the recorded position, not the current one, so the shake never
      // drifts. The int overload gives offsets from -10 to 9.
      transform.position = new Vector3(originalPos.x + Random.Range(-10, 10), originalPos.y + Random.Range(-10, 10), originalPos.z + Random.Range(-10, 10));
    }

    private IEnumerator ExplodingRoutine()
    {
      ObjectPool.GetObjectForType("PersistentAudioPlayer").GetComponent<PersistentAudioPlayer>().Play(dyingSound, this.gameObject);
      //Open Eyes. We'll be killing them soon!
      eyeAnim.TransitionToState("Eyes Open", 0.25f);
      // Each eye is reactivated before it is told the boss is destroyed.
      foreach (var eye in eyes)
      {
        eye.SetActive(true);
        eye.GetComponent<HeadBossEye>().OnBossDestroyed();
      }

      float elapsed = 0f;
      float delay = 0.25f;
      var lineGroup = this.GetComponent<LineGroup>();
      var initialColor = lineGroup.initialColor;
      // Each pass takes 0.5 s: white for 0.25 s, then the initial colour for 0.25 s. With 4 s that
      // makes 8 passes and 8 small explosions.
      while (elapsed < EXPLOSION_TIME)
      {
        lineGroup.LineColor = Color.white;
        yield return new WaitForSeconds(delay);
        elapsed += delay;
        lineGroup.LineColor = initialColor;
        yield return new WaitForSeconds(delay);
        elapsed += delay;
        if (smallExplosionPrefab != null)
        {
          // Small blasts land within ±300 on x and z and ±100 on y of the boss, parented under the
          // game manager.
          ObjectPool.GetObjectForType(smallExplosionPrefab, GameManager.Instance.transform, new Vector3(transform.position.x + Random.Range(-300f, 300f), transform.position.y + Random.Range(-100f, 100f), transform.position.z + Random.Range(-300f, 300f)), Quaternion.identity);
        }
      }

      ObjectPool.GetObjectForType(largeExplosionPrefab, GameManager.Instance.transform, transform.position, Quaternion.identity);
      this.GetComponent<Gibber>().Gib();
      GameManager.Instance.RemoveFromLiveEnemies(this.gameObject);
      // LandingBehaviour is enabled before this behaviour turns off and the object is pooled.
      this.GetComponent<LandingBehaviour>().enabled = true;
      this.enabled = false;
      ObjectPool.PoolObject(this.gameObject);
    }
  }
}
