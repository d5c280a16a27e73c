using UnityEngine;

namespace Assets.Scripts.Rendering
{
    /// <summary>
    /// Holds the bloom applied to the view. Levels run 0 to 10; each level adds
    /// intensityPerLevel.
    /// </summary>
    public class PostProcessingController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake so other objects can use it from their Start.
        /// </summary>
        public static PostProcessingController Instance { get; private set; }

        [SerializeField]
        private float intensityPerLevel = 0.2f;

        private float bloomIntensity;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Applies at once; saving the level is up to the caller.
        /// </summary>
        public void SetBloom(int level)
        {
            bloomIntensity = level * intensityPerLevel;
        }
    }
}
