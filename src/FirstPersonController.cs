/*
 * Turns this object and its camera with mouse look each frame and updates cursor lock on the
 * physics step; enabling it parents target to the camera.
 */
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

namespace Assets.Scripts {
  public class FirstPersonController : MonoBehaviour {
    [SerializeField] MouseLook m_MouseLook;
    [SerializeField] Camera m_Camera;
    float m_YRotation;
    Vector2 m_Input;

    private Vector3 m_OriginalCameraPosition;

    [SerializeField] GameObject target;

    void Start() {
    }

    // Local initialization
    public void OnEnable() {
      // target then sits 2 units ahead along the camera's local forward axis and follows its
      // turns.
      target.transform.parent = m_Camera.transform;
      target.transform.localPosition = new Vector3(0, 0, 2);

      m_OriginalCameraPosition = m_Camera.transform.localPosition;
      m_MouseLook.Init(transform, m_Camera.transform);
    }

    void Update() {
      RotateView();
    }

    // Fixed update is called in sync with physics
    void FixedUpdate() {
      m_MouseLook.UpdateCursorLock();
    }

    private void RotateView() {
      m_MouseLook.LookRotation(transform, m_Camera.transform);
    }
  }
}
