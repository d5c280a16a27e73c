/*
 * Shows the score as a number padded with zeros to at least five digits. The enabled instance is
 * exposed through the static Instance so other code can set Score, which stores the value and
 * updates the text in one step.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(DynamicText))]
    public class ScoreText : MonoBehaviour
    {

        public static ScoreText Instance {get; private set;}
        private int score;

        private DynamicText text;
        public int Score { 
            get{
                return score;
            } 
            set{
                score = value; 
                var scoreText = score.ToString();
                var numDigits = scoreText.Length;
                // Pads on the left to five digits, so 42 becomes "00042"; scores of five or more
                // digits show unpadded.
                if(numDigits < 5){
                    for (int i = numDigits; i < 5; i++)
					{
						scoreText = "0" + scoreText;
					}
                }
                // The text is fetched here if Start has not yet cached it, so Score can be set
                // before Start runs.
                if(text == null){
                    text = GetComponent<DynamicText>();
                }
                text.SetText(scoreText);
            } 
        }

        // Use this for initialization
        void Start()
        {
            text = GetComponent<DynamicText>();
            text.SetText("00000");
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnEnable()
        {
            // Instance is cleared on disable, so it is null whenever no score display is active.
            Instance = this;
        }

        void OnDisable()
        {
            Instance = null;
        }
    }
}
