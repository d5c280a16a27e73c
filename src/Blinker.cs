/*
 * Fades a sibling LineGroup's colour from opaque to transparent once per second, over and over; a
 * time of 0.25 gives alpha 0.75.
 */
using UnityEngine;
using Assets.Scripts.Rendering;

namespace Assets.Scripts {
  public class Blinker : MonoBehaviour {
    LineGroup lineGroup;
    float time;
    Color initialColor;

    private void Start() {
      lineGroup = GetComponent<LineGroup>();
      initialColor = lineGroup.initialColor;
    }

    void Update() {
      time += Time.deltaTime;
      time %= 1;
      lineGroup.LineColor = new Color(initialColor.r, initialColor.g, initialColor.b, 1 - time);
    }
  }
}
