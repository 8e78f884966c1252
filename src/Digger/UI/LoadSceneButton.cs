using UnityEngine;
using PlayfulSystems.LoadingScreen;

namespace Digger.UI
{
    /// <summary>
    /// Loads a scene through the loading screen.
    /// </summary>
    public class LoadSceneButton : MonoBehaviour
    {
        public void SetLoadingScene(string sceneName)
        {
            LoadingScreenConfig.loadingSceneName = sceneName;
            LoadingScreenProBase.LoadScene(sceneName);
        }
    }
}
