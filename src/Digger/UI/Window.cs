using UnityEngine;

namespace Digger.UI
{
    /// <summary>
    /// A main-menu window (its UIPanel): at start it opens itself when the menu's start prop names it,
    /// uses the prefs that go with it and clears them; at any other start it stays closed.
    /// </summary>
    public class Window : BaseWindow
    {
        public override void Start()
        {
            base.Start();
            bool open = PlayerPrefs.GetString(MainMenuController.MainMenuProp) == name;
            GetComponent<UIPanel>().alpha = open ? 1f : 0f;
            if (open)
            {
                UsePrefs();
                MainMenuController.ClearPlayerPrefs();
            }
        }

        protected virtual void UsePrefs()
        {
        }
    }
}
