using System;
using Assets.Scripts.Game;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Sits beside Player on the rig. The second fire button launches a pooled player missile from
    /// the camera while missiles remain; the stock is refilled on every new wave.
    /// </summary>
    public class PlayerMissileLauncher : MonoBehaviour
    {
        /// <summary>
        /// Raised with the number of missiles left whenever it changes.
        /// </summary>
        public static event Action<int> OnMissileCountUpdate;

        [SerializeField]
        private int maxMissiles = 3;

        /// <summary>
        /// How far ahead of the camera a missile starts. PlayerMissile.Fire aims along the line from
        /// the camera through its start point.
        /// </summary>
        [SerializeField]
        private float launchDistance = 2f;

        /// <summary>
        /// Off during the warp bonus round.
        /// </summary>
        public bool CanFireMissile { get; set; } = true;

        private int missiles;

        private void Awake()
        {
            missiles = maxMissiles;
        }

        private void OnEnable()
        {
            GameManager.OnNewLevelListener += OnNewLevel;
        }

        private void OnDisable()
        {
            GameManager.OnNewLevelListener -= OnNewLevel;
        }

        private void Update()
        {
            if (Input.GetButtonDown("Fire2") && CanFireMissile && Player.Instance.CanFire && !Player.Instance.HighlightCast && missiles > 0)
            {
                Transform cameraTransform = Player.Instance.CurrentCameraObj.transform;
                GameObject missile = ObjectPool.GetObjectForType("PlayerMissile", null,
                    cameraTransform.position + cameraTransform.forward * launchDistance, cameraTransform.rotation);
                missile.GetComponent<PlayerMissile>().Fire();

                missiles--;
                RaiseCountUpdate();
            }
        }

        private void OnNewLevel(int level)
        {
            Refill();
        }

        private void Refill()
        {
            missiles = maxMissiles;
            RaiseCountUpdate();
        }

        private void RaiseCountUpdate()
        {
            if (OnMissileCountUpdate != null)
            {
                OnMissileCountUpdate(missiles);
            }
        }
    }
}
