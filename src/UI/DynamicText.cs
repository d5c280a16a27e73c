using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A line of text whose content is set at run time.
    /// </summary>
    public class DynamicText : MonoBehaviour
    {
        [SerializeField]
        private string text;

        /// <summary>
        /// Replaces the shown text. Works on a fresh component, before its Start.
        /// </summary>
        public void SetText(string text)
        {
            this.text = text;
        }
    }
}
