namespace Digger.UI
{
    using UltimateSurvival;
    using UnityEngine;

    /// <summary>
    /// Покупка.
    /// </summary>
    public class PurchaseScreen : MonoBehaviour
    {
        /// <summary>
        /// Панель.
        /// </summary>
        private UIPanel m_Panel;

        /// <summary>
        /// Старт.
        /// </summary>
        private void Start()
        {
            m_Panel = GetComponent<UIPanel>();
            // Alpha 0 hides the overlay while keeping it active so it can get start and stop
            // events.
            m_Panel.alpha = 0f;
            MonoSingleton<PlayFabWrapper>.Instance.PurchaseProcess.AddStartListener(OnStartPurchase);
            MonoSingleton<PlayFabWrapper>.Instance.PurchaseProcess.AddStopListener(OnStopPurchase);
        }

        /// <summary>
        /// При начале покупки.
        /// </summary>
        private void OnStartPurchase()
        {
            // Shown between the purchase start and stop events.
            m_Panel.alpha = 1f;
        }

        /// <summary>
        /// При завершении покупки.
        /// </summary>
        private void OnStopPurchase()
        {
            m_Panel.alpha = 0f;
        }
    }
}
