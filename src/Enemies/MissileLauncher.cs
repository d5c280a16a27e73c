/*
 * Fires pooled enemy missiles at random intervals while the game is not lost. A missile is fired
 * only when the launcher is inside the main camera's view and within a distance band from the
 * player's current camera. The firing interval defaults to 5–7 s, and SetMissileDelayRange can
 * replace it.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Utility;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Enemies
{

    public class MissileLauncher : MonoBehaviour
    {

        float missileDelayMin = 5f;
        float missileDelayMax = 7f;

        [SerializeField]
        private float maxFiringDistance;

        [SerializeField]
        private float minFiringDistance;

        private Rendering.Flasher flasher;

        public void Awake()
        {
            flasher = GetComponent<Rendering.Flasher>();
        }

        public void SetMissileDelayRange(float delayMin, float delayMax)
        {
            // The range is read again before every wait, so a new range applies from the next
            // shot.
            missileDelayMin = delayMin;
            missileDelayMax = delayMax;
        }

        public void OnEnable()
        {
            // Without a game manager no firing loop starts. Enabling the object again later is
            // what starts one.
            if (GameManager.Instance != null)
            {
                StartCoroutine(FireMissiles());
            }
        }

        private IEnumerator FireMissiles()
        {
            while (!GameManager.Instance.Lost)
            {
                yield return new WaitForSeconds(Random.Range(missileDelayMin, missileDelayMax));
                // Distance is measured to the player's current camera object, not to the player
                // transform.
                float dist = Vector3.Distance(transform.position, Player.Instance.CurrentCameraObj.transform.position);
                // A shot is skipped, not delayed, when the launcher is out of view or out of
                // range. The loop then waits a full new interval.
                if (IsVisible() && dist <= maxFiringDistance && dist >= minFiringDistance)
                {
                    GameObject missile = ObjectPool.GetObjectForType("EnemyMissile");
                    missile.transform.parent = GameManager.Instance.transform;
                    missile.GetComponent<EnemyMissile>().Fire(transform.position);
                    if (flasher != null)
                    {
                        flasher.Flash();
                    }
                }
            }
        }

        private bool IsVisible()
        {
            var screenPoint = Camera.main.WorldToViewportPoint(transform.position);
            // In viewport space, z > 0 means the point is in front of the camera, and x and y must
            // lie strictly between 0 and 1.
            return screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.x < 1 && screenPoint.y > 0 && screenPoint.y < 1;
        }
    }
}
