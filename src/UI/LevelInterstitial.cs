/*
 * Runs the between-level summary each time this object is enabled. OnEnable shows only the
 * completion text and starts a coroutine. The coroutine reveals the crate bonus and waits for its
 * counter to finish. It then adds any pending bonus to the score and shows the next reward
 * threshold. Finally it either starts the bonus round or prepares the next level, then hides
 * itself.
 */
using System.Collections;
using Assets.Scripts.Enemies;
using Assets.Scripts.Game;
using Assets.Scripts.Game.BonusRound;
using Assets.Scripts.UI.Menu;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class LevelInterstitial : MonoBehaviour
    {
        [SerializeField] 
        private GameObject completeText;
        [SerializeField]
        private GameObject crateBonusText;
        [SerializeField] 
        private GameObject crateBonusValueText;
        [SerializeField] 
        private GameObject startBonusText;
        [SerializeField]
        private GameObject nextBonusParent;
        [SerializeField] 
        private GameObject nextBonusText;
        [SerializeField] 
        private GameObject prepareText;

        [SerializeField]
        private GameObject bonusRound;


        public void OnEnable()
        {
            completeText.SetActive(true);
            crateBonusText.SetActive(false);
            crateBonusValueText.SetActive(false);
            startBonusText.SetActive(false);
            nextBonusParent.SetActive(false);
            prepareText.SetActive(false);

            // Because the sequence starts in OnEnable, it replays every time the interstitial is
            // re-enabled, and the resets above make each run begin from the same state.
            StartCoroutine(DisplayRoutine());
        }

        private IEnumerator DisplayRoutine()
        {
            // One instance is reused for every one-second pause in the sequence.
            var delay = new WaitForSeconds(1.0f);
            yield return delay;

            crateBonusText.SetActive(true);

            yield return delay;

            crateBonusValueText.SetActive(true);

            var counter = crateBonusValueText.GetComponent<CrateBonusCounter>();
            // This polls once per frame, so nothing further is shown until the crate bonus counter
            // reports that its tally is done.
            while (!counter.Complete)
                yield return null;

            yield return delay;

            // Each later row sits 10 units below the one before it. For example, a counter at y=50
            // puts the start bonus at 40 and the next-bonus row at 30; without a bonus, the
            // next-bonus row takes 40.
            var yPos = crateBonusValueText.transform.localPosition.y - 10;

            // add the bonus round/lucky break score
            if (LevelSelector.Bonus > 0)
            {
                startBonusText.transform.localPosition = new Vector3(startBonusText.transform.localPosition.x, yPos, startBonusText.transform.localPosition.z);
                startBonusText.SetActive(true);

                // Suppress shields, since it might give the extra score a 2x multiplier
                Player.Instance.SuppressBonusShields = true;

                Player.Instance.Score += LevelSelector.Bonus;

                // Zeroing the bonus stops a later interstitial from adding it again.
                LevelSelector.Bonus = 0;
                Player.Instance.SuppressBonusShields = false;


                yield return delay;

                yPos -= 10;
            }

            nextBonusText.GetComponent<DynamicText>().SetText("AT " + Player.Instance.NextRewardScore + " POINTS");
            nextBonusParent.transform.localPosition = new Vector3(nextBonusParent.transform.localPosition.x, yPos, nextBonusParent.transform.localPosition.z);
            nextBonusParent.SetActive(true);

            yield return delay;

            // Levels 4, 8, 12 and so on go to the bonus round, with GameManager disabled while it
            // runs; other levels go straight on.
            if (GameManager.Instance.Level % 4 == 0)
            {
                yield return new WaitForSeconds(4.0f);

                bonusRound.SetActive(true);
                GameManager.Instance.enabled = false;
                bonusRound.GetComponent<BonusRoundManager>().StartBonusRound();
            }
            else
            {
                // The prepare text gets a wider 20-unit gap below the next-bonus row.
                yPos -= 20;

                prepareText.transform.localPosition = new Vector3(prepareText.transform.localPosition.x, yPos, prepareText.transform.localPosition.z);
                prepareText.SetActive(true);
                yield return new WaitForSeconds(4.0f);

                GameManager.Instance.OnNewLevel();
            }

            gameObject.SetActive(false);
        }
    }
}
