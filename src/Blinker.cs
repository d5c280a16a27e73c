using UnityEngine;
using Assets.Scripts.Rendering;

namespace Assets.Scripts {
  public class Blinker : MonoBehaviour {
    LineGroup lineGroup;
    float time;
    Color pubColor;

    private void Start() {
      lineGroup = GetComponent<LineGroup>();
      pubColor = lineGroup.initialColor;
    }

    void Update() {
      time += Time.deltaTime;
      // Wraps every second, so alpha fades from 1 to 0 once per second, then jumps back to 1.
      time %= 1;
      lineGroup.LineColor = new Color(pubColor.r, pubColor.g, pubColor.b, 1 - time);
    }
  }
}
