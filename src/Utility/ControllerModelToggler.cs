using UnityEngine;

namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Shows or hides the VR controller models.
    /// </summary>
    public class ControllerModelToggler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake so other objects can use it from their OnEnable.
        /// </summary>
        public static ControllerModelToggler Instance { get; private set; }

        [SerializeField]
        private GameObject[] controllerModels;

        private void Awake()
        {
            Instance = this;
        }

        public void SetControllersVisible(bool visible)
        {
            foreach (GameObject model in controllerModels)
            {
                model.SetActive(visible);
            }
        }
    }
}
