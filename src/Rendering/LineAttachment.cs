using UnityEngine;

namespace Assets.Scripts.Rendering
{
    /// <summary>
    /// Marks the point of the object's LineRenderer that is held in place.
    /// </summary>
    public class LineAttachment : MonoBehaviour
    {
        /// <summary>
        /// Index of the held point; -1 means none.
        /// </summary>
        [SerializeField]
        private int attachmentPointIndex = -1;

        public int GetAttachmentPointIndex()
        {
            return attachmentPointIndex;
        }
    }
}
