/*
 * When Select is called, raises OnSelection with this object's GameObject; the menu selectors
 * attach their handlers to this event. Select does nothing if no handler is attached.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(LaserTarget))]
    public class Selectable : MonoBehaviour
    {
        public event Action<GameObject> OnSelection;

        public void Select()
        {
            if (OnSelection != null)
            {
                OnSelection(this.gameObject);
            }
        }

    }
}
