/*
 * Shows "WAVE n" when a new level starts and "WARPING" when a bonus round starts. It listens to
 * static events on GameManager and BonusRoundManager only while enabled. The text component is
 * cached in Awake, which runs before OnEnable, so both handlers can use it.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Game.BonusRound;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(DynamicText))]
    public class WaveText : MonoBehaviour
    {
        private DynamicText text;
        void Awake()
        {
            text = GetComponent<DynamicText>();
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnEnable()
        {
            GameManager.OnNewLevelListener += OnNewLevel;
            BonusRoundManager.OnBonusRoundStartListener += OnBonusRound;
        }

        void OnDisable()
        {
            GameManager.OnNewLevelListener -= OnNewLevel;
            BonusRoundManager.OnBonusRoundStartListener -= OnBonusRound;
        }

        void OnNewLevel(int level)
        {
            text.SetText("WAVE " + level);
        }

        void OnBonusRound()
        {
            text.SetText("WARPING");
        }
    }
}
