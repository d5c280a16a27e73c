/*
 * Shows or hides a HUD icon by setting the "Show" bool on its Animator, which is fetched again on
 * each access.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(Animator))]
    public class PlayerHUDIcon : MonoBehaviour
    {
        private Animator _Animator { get { return GetComponent<Animator>(); } }

        public void Set(bool active)
        {
            _Animator.SetBool("Show", active);
        }
    }
}
