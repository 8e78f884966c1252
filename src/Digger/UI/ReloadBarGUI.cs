/*
 * Shows a reload bar and label while the local player reloads, and fills the bar from the equipped
 * weapon's animator. Start caches the hitscan animator on weapon changes and ties reload start and
 * stop to showing and hiding the bar. It then hides the bar and label once. Update copies the
 * animator's normalized reload time into the fill amount on every frame while a reload is active.
 */
using UltimateSurvival;
using UnityEngine;

namespace Digger.UI
{
    public class ReloadBarGUI : MonoBehaviour
    {
        #region Inspector
        [SerializeField]
        private UISprite m_ReloadBar;
        [SerializeField]
        private UILabel m_ReloadLabel;
        #endregion
        #region Fields
        private PlayerEventHandler m_PlayerEvents;
        private FPHitscanAnimator m_CurrentWeaponAnimator;
        #endregion
        #region Methods

        private void Start()
        {
            m_PlayerEvents = GameController.LocalPlayer;
            m_PlayerEvents.EquippedWeapon.AddChangeListener(OnChangeCurrentWeapon);
            m_PlayerEvents.Reload.AddStartListener(ShowInterface);
            m_PlayerEvents.Reload.AddStopListener(HideInterface);
            HideInterface();
        }

        private void ShowInterface()
        {
            if (!m_ReloadBar.gameObject.activeSelf)
            {

                m_ReloadBar.gameObject.SetActive(true);
                m_ReloadLabel.gameObject.SetActive(true);

            }
        }

        private void HideInterface()
        {
            if (m_ReloadBar.gameObject.activeSelf)
            {

                m_ReloadLabel.gameObject.SetActive(false);
                m_ReloadBar.gameObject.SetActive(false);

            }
            // The fill is reset on every hide, even when the bar is already hidden, so the next
            // reload starts from an empty bar.
            m_ReloadBar.fillAmount = 0;
        }

        private void OnChangeCurrentWeapon()
        {
            // Unequipping leaves the previous animator cached; Update reads it only while a reload
            // is active.
            if (GameController.LocalPlayer.EquippedWeapon.Get() != null)
            {
                m_CurrentWeaponAnimator = GameController.LocalPlayer.EquippedWeapon.Get().m_HitscanAnimator;
            }
        }

        private void Update()
        {
            if (m_PlayerEvents.Reload.Active && m_CurrentWeaponAnimator != null)
            {
                m_ReloadBar.fillAmount = m_CurrentWeaponAnimator.ReloadingNormalizeTime;
            }
        }

        #endregion
    }
}
