/*
 * When clicked, calls TryStart on the local player's reload activity; Start is empty.
 */
using UnityEngine;
using UltimateSurvival;

namespace Digger.UI
{
    public class ReloadBtn : MonoBehaviour
    {

        void Start()
        {

        }

        void OnClick()
        {
            GameController.LocalPlayer.Reload.TryStart();
        }
    }

}
