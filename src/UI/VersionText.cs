/*
 * Sets its text to "VERSION " followed by Application.version each time it is enabled.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(DynamicText))]
    public class VersionText : MonoBehaviour
    {
        public void OnEnable()
        {
            GetComponent<DynamicText>().SetText("VERSION " + Application.version);
        }
    }
}
