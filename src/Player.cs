using System;
using Assets.Scripts.Game;
using Assets.Scripts.UI;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// The player's rig in the Master scene: shields (its HealthTracker), score and bonus shields,
    /// the laser (fire and menu pointer), levitation and the VR or desktop camera.
    /// </summary>
    public class Player : MonoBehaviour
    {
        public static Player Instance { get; private set; }

        /// <summary>
        /// Raised whenever the fire button is pressed.
        /// </summary>
        public static event Action OnFire;

        /// <summary>
        /// Raised with the new shield count on every change.
        /// </summary>
        public static event Action<int> OnShieldsChange;

        [SerializeField]
        private GameObject vrCameraObj;

        [SerializeField]
        private GameObject desktopCameraObj;

        /// <summary>
        /// Reach of the laser, and the layers it hits (a bit mask).
        /// </summary>
        [SerializeField]
        private float laserRange = 2000f;

        [SerializeField]
        private int laserLayerMask = ~0;

        [SerializeField]
        private int laserDamage = 1;

        /// <summary>
        /// The first score that gives a bonus shield, and the step to each next one.
        /// </summary>
        [SerializeField]
        private int firstRewardScore = 10000;

        [SerializeField]
        private int rewardScoreStep = 10000;

        /// <summary>
        /// World height the rig rises to when lifted without a given height (an abductor's beam;
        /// the abductor hovers at 50), and the speed of rising and landing in units per second.
        /// </summary>
        [SerializeField]
        private float defaultLevitationHeight = 40f;

        [SerializeField]
        private float levitationSpeed = 10f;

        public HealthTracker Health { get; private set; }

        public int CurrentShields => Health.hitPoints;

        public int NextRewardScore { get; private set; }

        public bool CanFire { get; set; }

        public bool HighlightCast { get; set; }

        public bool SuppressBonusShields { get; set; }

        public bool VR => VRToggle.VREnabled;

        public GameObject CurrentCameraObj => VR ? vrCameraObj : desktopCameraObj;

        private int score;

        /// <summary>
        /// Shown on the HUD when there is one. Each reward threshold reached gives one shield,
        /// except while SuppressBonusShields is set: thresholds passed then move on without one.
        /// </summary>
        public int Score
        {
            get
            {
                return score;
            }
            set
            {
                score = value;
                if (ScoreText.Instance != null)
                {
                    ScoreText.Instance.Score = score;
                }
                while (score >= NextRewardScore)
                {
                    NextRewardScore += rewardScoreStep;
                    if (!SuppressBonusShields)
                    {
                        Health.hitPoints++;
                        RaiseShieldsChange();
                    }
                }
            }
        }

        private float groundHeight;
        private float targetHeight;
        private Highlighter highlighted;

        private void Awake()
        {
            Instance = this;
            Health = GetComponent<HealthTracker>();
            NextRewardScore = firstRewardScore;
            groundHeight = transform.position.y;
            targetHeight = groundHeight;
        }

        private void OnEnable()
        {
            Health.OnDamageApplied += RaiseShieldsChange;
            Health.OnOutOfHealth += OnOutOfShields;
            GameManager.OnGameStart += OnGameStart;
            VRToggle.OnVRToggle += ApplyCameraMode;
            ApplyCameraMode();
        }

        private void OnDisable()
        {
            Health.OnDamageApplied -= RaiseShieldsChange;
            Health.OnOutOfHealth -= OnOutOfShields;
            GameManager.OnGameStart -= OnGameStart;
            VRToggle.OnVRToggle -= ApplyCameraMode;
        }

        private void Update()
        {
            if (Input.GetButtonDown("Fire1"))
            {
                // The laser goes first, so a page that a fire closes can't pass the same shot on
                // to the menu it brings back.
                if (CanFire || HighlightCast)
                {
                    FireLaser();
                }
                if (OnFire != null)
                {
                    OnFire();
                }
            }

            UpdateHighlight();
        }

        private void FixedUpdate()
        {
            // Moves straight up or down toward the target height, landing on it exactly.
            Vector3 position = transform.position;
            if (position.y != targetHeight)
            {
                float step = levitationSpeed * Time.fixedDeltaTime;
                if (Math.Abs(targetHeight - position.y) <= step)
                {
                    position.y = targetHeight;
                }
                else
                {
                    position.y += targetHeight > position.y ? step : -step;
                }
                transform.position = position;
            }
        }

        /// <summary>
        /// Rises to the default height (an abductor's beam).
        /// </summary>
        public void StartLevitating()
        {
            StartLevitating(defaultLevitationHeight);
        }

        /// <summary>
        /// Moves the rig to the given world height; -45 is the bonus round's.
        /// </summary>
        public void StartLevitating(float height)
        {
            targetHeight = height;
        }

        /// <summary>
        /// Goes back down to the ground height.
        /// </summary>
        public void StopLevitating()
        {
            targetHeight = groundHeight;
        }

        /// <summary>
        /// Puts the rig on the ground at once.
        /// </summary>
        public void ResetHeight()
        {
            targetHeight = groundHeight;
            Vector3 position = transform.position;
            position.y = groundHeight;
            transform.position = position;
        }

        public bool IsLanded()
        {
            return transform.position.y == groundHeight;
        }

        private void FireLaser()
        {
            LaserTarget target = CastLaser<LaserTarget>();
            if (target != null)
            {
                // Menu items are selected only while the pointer is on, and anything else is
                // damaged only while firing is allowed and the pointer is off.
                target.OnLaserHit(laserDamage, HighlightCast, CanFire && !HighlightCast);
            }
        }

        /// <summary>
        /// Keeps the Highlighter under the laser highlighted while HighlightCast is on, and
        /// un-highlights the previous one.
        /// </summary>
        private void UpdateHighlight()
        {
            Highlighter underLaser = HighlightCast ? CastLaser<Highlighter>() : null;
            if (underLaser != highlighted)
            {
                if (highlighted != null)
                {
                    highlighted.SetHighlighted(false);
                }
                if (underLaser != null)
                {
                    underLaser.SetHighlighted(true);
                }
                highlighted = underLaser;
            }
        }

        /// <summary>
        /// Casts the laser from the current camera along its view and returns the component of the
        /// given type on the collider hit, or null. Trigger colliders are ignored.
        /// </summary>
        private T CastLaser<T>() where T : Component
        {
            Transform cameraTransform = CurrentCameraObj.transform;
            RaycastHit hit;
            if (Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hit, laserRange, laserLayerMask, QueryTriggerInteraction.Ignore))
            {
                return hit.collider.gameObject.GetComponent<T>();
            }
            return null;
        }

        private void RaiseShieldsChange()
        {
            if (OnShieldsChange != null)
            {
                OnShieldsChange(CurrentShields);
            }
        }

        private void OnOutOfShields()
        {
            GameManager.Instance.Lose(GameOverReason.NoMoreShields);
        }

        /// <summary>
        /// A new run starts with full shields and the first reward threshold. Re-enabling the
        /// tracker refills it and lets it die once more, as for a pooled enemy.
        /// </summary>
        private void OnGameStart()
        {
            Health.enabled = false;
            Health.enabled = true;
            RaiseShieldsChange();
            NextRewardScore = firstRewardScore;
        }

        /// <summary>
        /// Shows the camera of the current mode and hides the other.
        /// </summary>
        private void ApplyCameraMode()
        {
            vrCameraObj.SetActive(VR);
            desktopCameraObj.SetActive(!VR);
        }
    }
}
