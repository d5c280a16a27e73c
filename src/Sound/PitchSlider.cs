/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;

namespace Sound {
  public class PitchSlider : MonoBehaviour {

  }
}
