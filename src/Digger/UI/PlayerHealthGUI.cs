/*
 * Shows the local player's health on a slider and a label, both against a maximum of 100. Awake
 * draws the value once, and Start subscribes to later changes.
 */
using UltimateSurvival;
using UnityEngine;

namespace Digger.UI
{
    public class PlayerHealthGUI : MonoBehaviour
    {
        #region Inspector
        [SerializeField]
        private UISlider m_HealthBar;
        [SerializeField]
        private UILabel m_HealthText;
        #endregion
        #region Fields
        private const string HEALTH_TEXT = "{0}/100";

        private PlayerEventHandler m_PlayerEvent;
        #endregion

        #region Methods
        void Awake()
        {
            m_PlayerEvent = GameController.LocalPlayer;
            OnChanged_Health();
        }

        void Start()
        {
            m_PlayerEvent.Health.AddChangeListener(OnChanged_Health);
        }

        private void OnChanged_Health()
        { 
            // Health of 72.6 gives a slider value of 0.726 and the text "72/100", because the
            // label floors the value.
            m_HealthBar.value = m_PlayerEvent.Health.Get() / 100f;
            m_HealthText.text = string.Format(HEALTH_TEXT, Mathf.Floor(m_PlayerEvent.Health.Get()));
        }

        #endregion
    }
}
