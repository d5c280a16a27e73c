/*
 * Registers the single tractor beam as a static instance at Start and hides it. While the beam is
 * active, it follows the main camera on X and Z and keeps its own height.
 */
using UnityEngine;

namespace Assets.Scripts.Enemies
{
    public class TractorBeam : MonoBehaviour
    {
        private static TractorBeam instance;
        public static TractorBeam Instance

        {
            get
            {
                // This stays null until Start has run.
                return instance;
            }
        }

        private void Start()
        {
            instance = this;
            this.gameObject.SetActive(false);
        }

        private void Update()
        {
            var cam = Camera.main.gameObject;
            transform.position = new Vector3(cam.transform.position.x, transform.position.y, cam.transform.position.z);
        }
    }
}
