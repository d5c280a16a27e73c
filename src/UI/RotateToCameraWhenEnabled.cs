/*
 * Each time the object is enabled, waits one frame and then turns it to match the main camera's
 * facing around the vertical axis.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// This does quite literally what the name implies.
    /// </summary>
    public class RotateToCameraWhenEnabled : MonoBehaviour
    {
        public void OnEnable()
        {
            StartCoroutine(RotateRoutine());
        }


        private IEnumerator RotateRoutine()
        {
            yield return null;
            var cam = UnityEngine.Camera.main.gameObject;
            // Only the yaw comes from the camera; the object keeps its own x tilt and its roll is
            // set to zero.
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, cam.transform.rotation.eulerAngles.y, 0);
        }
    }
}
