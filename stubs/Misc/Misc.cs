// Other assets' replacements (small, not the assets): touch controls, the loading screen, and the
// namespaces that src/ imports but takes nothing from.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ControlFreak2
{
    public class TouchControl : MonoBehaviour
    {
        public bool hidden;
        public void HideControl(bool immediately) { hidden = true; }
        public void ShowControl(bool immediately) { hidden = false; }
    }
}

namespace PlayfulSystems.LoadingScreen
{
    public static class LoadingScreenConfig
    {
        public static string loadingSceneName;
    }

    public static class LoadingScreenProBase
    {
        public static void LoadScene(string sceneName) { SceneManager.LoadScene(sceneName); }
    }
}

namespace DG.Tweening { }
namespace DarkTonic.MasterAudio { }
namespace Sirenix.OdinInspector { }
namespace ET { }
