using System.Collections;
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Counts the crate bonus up, one surviving crate at a time, each time the object is enabled.
    /// Every crate's bonus goes into the score and the running total is shown.
    /// </summary>
    [RequireComponent(typeof(DynamicText))]
    public class CrateBonusCounter : MonoBehaviour
    {
        [SerializeField]
        private int bonusPerCrate = 100;
        [SerializeField]
        private float crateInterval = 0.25f;

        public bool Complete { get; private set; }

        public void OnEnable()
        {
            // Reset on every enable, since the interstitial is reused each level.
            Complete = false;
            StartCoroutine(CountRoutine());
        }

        private IEnumerator CountRoutine()
        {
            var text = GetComponent<DynamicText>();
            int bonus = 0;
            text.SetText(bonus.ToString());

            var wait = new WaitForSeconds(crateInterval);
            int crateCount = GameManager.Instance.LiveCrateCount;
            for (int i = 0; i < crateCount; i++)
            {
                yield return wait;

                bonus += bonusPerCrate;
                Player.Instance.Score += bonusPerCrate;
                text.SetText(bonus.ToString());
            }

            Complete = true;
        }
    }
}
