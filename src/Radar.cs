using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// The radar display. Instance is set in Awake and kept while the radar is hidden, because the
    /// bonus round switches the radar object off and on again through it.
    /// </summary>
    public class Radar : MonoBehaviour
    {
        public static Radar Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }
    }
}
