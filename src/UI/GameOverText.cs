using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// The game over sign. It stays hidden until Show; while it is active GameManager stops its
    /// wave loop and Pauser refuses to pause.
    /// </summary>
    public class GameOverText : MonoBehaviour
    {
        [SerializeField]
        private DynamicText reasonText;

        [SerializeField]
        private string noMoreCratesText = "ALL CRATES LOST";

        [SerializeField]
        private string noMoreShieldsText = "SHIELDS DEPLETED";

        public void Show(GameOverReason reason)
        {
            gameObject.SetActive(true);
            reasonText.SetText(reason == GameOverReason.NoMoreCrates ? noMoreCratesText : noMoreShieldsText);
        }
    }
}
