/*
 * When clicked, brings the mobile HUD back through GameController.MobileControlls.ShowHud; Start
 * does nothing.
 */
using UnityEngine;
using Digger.UI;
using UltimateSurvival;

namespace Digger.UI
{
    public class NoBtn : MonoBehaviour
    {

        void Start()
        {

        }

        void OnClick()
        {
            GameController.MobileControlls.ShowHud();
        }
    }

}
