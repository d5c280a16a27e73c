/*
 * Starts loading the master scene asynchronously as soon as this object starts.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class LoadingScreen : MonoBehaviour
    {
        private void Start()
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Scenes/Master");
        }
    }
}
