using UnityEngine;

namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Shows or hides the controllers' pointer beam lines.
    /// </summary>
    public class ControllerTargetBeam : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake so other objects can use it from their OnEnable.
        /// </summary>
        public static ControllerTargetBeam Instance { get; private set; }

        [SerializeField]
        private LineRenderer[] beamLines;

        private void Awake()
        {
            Instance = this;
        }

        public void SetLineVisibility(bool visible)
        {
            foreach (LineRenderer line in beamLines)
            {
                line.enabled = visible;
            }
        }
    }
}
