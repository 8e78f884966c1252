/*
 * Makes the zoom button visible and clickable only while the equipped weapon has aim mode on, by
 * switching its sprite and collider on each weapon change. A press toggles aiming: it tries to
 * start aiming when inactive and forces a stop otherwise. Releases do nothing.
 */
using UnityEngine;
using UltimateSurvival;

namespace Digger.UI
{
    public class ZoomBtn : MonoBehaviour
    {

        void Start()
        {
            // Until the first weapon change arrives, the sprite and collider keep the state the
            // scene gives them.
            GameController.LocalPlayer.EquippedWeapon.AddChangeListener(OnChanged_EquippedWeapon);
        }

        private void OnChanged_EquippedWeapon()
        {
            if (GameController.LocalPlayer.EquippedWeapon.Get() != null && GameController.LocalPlayer.EquippedWeapon.Get().m_AimMode == true)
            {
                GetComponent<UISprite>().enabled = true;
                GetComponent<BoxCollider>().enabled = true;
            }

            else
            {
                GetComponent<UISprite>().enabled = false;
                GetComponent<BoxCollider>().enabled = false;
            }

        }

        void OnPress(bool isPressed)
        {
            if(isPressed)
            {
                if(GameController.LocalPlayer.Aim.Active == false)
                {
                    GameController.LocalPlayer.Aim.TryStart();
                }
                else
                {
                    GameController.LocalPlayer.Aim.ForceStop();
                }
            }
        }

    }
}
