/*
 * Shows an out-of-ammo message and its tween while the equipped weapon has no charged and no total
 * ammo. It hides both again once either count is above zero. Start hides both and subscribes to
 * equipped-weapon changes, and each change caches the weapon. Update then checks that cached
 * weapon every frame.
 */
using UltimateSurvival;
using UnityEngine;

namespace Digger.UI
{
    public class OutOfAmmoMessageGUI : MonoBehaviour
    {
        #region Inspector Debug
        [SerializeField]
        private UILabel m_TextMessage;
        [SerializeField]
        private TweenAlpha m_Tween;
        private FPHitscan m_CurrentWeapon;
        #endregion
        #region Methods
        private void Start()
        {
            m_TextMessage.enabled = false;
            m_Tween.enabled = false;
            GameController.LocalPlayer.EquippedWeapon.AddChangeListener(OnChangeCurrentWeapon);
        }

        private void OnChangeCurrentWeapon()
        {
            m_CurrentWeapon = GameController.LocalPlayer.EquippedWeapon.Get();
        }

        private void Update()
        {
            // Until the first equipped-weapon change arrives, or while it yields null, the message
            // is neither shown nor hidden.
            if (m_CurrentWeapon != null)
            {
                if (m_CurrentWeapon.AmmoTotal == 0 && m_CurrentWeapon.AmmoCharged == 0 && !m_TextMessage.enabled)
                {
                    m_TextMessage.enabled = true;
                    m_Tween.enabled = true;
                }
                if (m_CurrentWeapon.AmmoTotal > 0 || m_CurrentWeapon.AmmoCharged > 0)
                {
                    if (m_TextMessage.enabled)
                    {
                        m_TextMessage.enabled = false;
                        m_Tween.enabled = false;
                    }
                }
            }
        }
        #endregion

    }
}
