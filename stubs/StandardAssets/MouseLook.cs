// Stand-in for Standard Assets' MouseLook: the mouse axes turn a character's yaw and its camera's pitch.
using System;
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    [Serializable]
    public class MouseLook
    {
        public float XSensitivity = 2f;
        public float YSensitivity = 2f;
        public float MinimumX = -90f;
        public float MaximumX = 90f;

        private Quaternion characterRotation = Quaternion.identity;
        private float cameraPitch;
        private float cameraYaw;
        private float cameraRoll;

        public void Init(Transform character, Transform camera)
        {
            characterRotation = character.localRotation;
            Vector3 e = camera.localEulerAngles;
            cameraPitch = e.x > 180f ? e.x - 360f : e.x;
            cameraYaw = e.y;
            cameraRoll = e.z;
        }

        /// <summary>"Mouse X" turns the character about y; "Mouse Y" pitches the camera, clamped to MinimumX..MaximumX.</summary>
        public void LookRotation(Transform character, Transform camera)
        {
            float yaw = Input.GetAxis("Mouse X") * XSensitivity;
            float pitch = Input.GetAxis("Mouse Y") * YSensitivity;
            characterRotation = characterRotation * Quaternion.Euler(0f, yaw, 0f);
            cameraPitch = Mathf.Clamp(cameraPitch - pitch, MinimumX, MaximumX);
            character.localRotation = characterRotation;
            camera.localRotation = Quaternion.Euler(cameraPitch, cameraYaw, cameraRoll);
        }

        /// <summary>There is no cursor to lock.</summary>
        public void UpdateCursorLock()
        {
        }
    }
}
