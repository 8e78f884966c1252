/*
 * Shows or hides the whole mobile touch HUD. HideHud and ShowHud go through the same five
 * references and switch each one off or on. Any reference that is unassigned or destroyed is
 * skipped, because Unity objects test false in those cases. The three touch controls use their own
 * hide and show calls, passing false. The menu button and the player-controls object are
 * deactivated or activated instead.
 */
using UnityEngine;
using ControlFreak2;
using UltimateSurvival;
using Digger.UI;

namespace Digger.UI
{
    public class MobileControlls : MonoBehaviour {

        public TouchControl m_Mouse;
        public TouchControl m_Hit;
        public TouchControl m_Move;
        public GameObject m_MenuBtn;
        public GameObject m_PlayerControlls;

        public void HideHud()
        {
            if (m_Mouse)
                m_Mouse.HideControl(false);

            if (m_Hit)
                m_Hit.HideControl(false);

            if (m_Move)
                m_Move.HideControl(false);

            if (m_MenuBtn)
                m_MenuBtn.SetActive(false);

            if (m_PlayerControlls)
                m_PlayerControlls.SetActive(false);
        }


        public void ShowHud()
        {
            if (m_Mouse)
                m_Mouse.ShowControl(false);

            if (m_Hit)
                m_Hit.ShowControl(false);

            if (m_Move)
                m_Move.ShowControl(false);

            if (m_MenuBtn)
                m_MenuBtn.SetActive(true);

            if (m_PlayerControlls)
                m_PlayerControlls.SetActive(true);
        }
    }
}
