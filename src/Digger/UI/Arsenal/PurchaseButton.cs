/*
 * Shows the matching buy or equip control for the item selected in the arsenal, and starts the buy
 * or equip request against the online database. Start links to the ArsenalWindow and the
 * OnlineDatabase singleton. A change of the active item and a profile update both lead to
 * SetActiveRightButton. Both click handlers start a database coroutine with the selected item's Id
 * and use OnEndBuyItem as the completion callback, which starts a server login. The controls are
 * redrawn only by the two listeners, never by the clicks themselves.
 */
namespace Digger.UI.Arsenal
{
    using Digger.Database;
    using UltimateSurvival;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Кнопка Покупки Предметов.
    /// </summary>
    public class PurchaseButton : MonoBehaviour
    {
        [Header("Links")]
        /// <summary>
        /// Окно арсенала.
        /// </summary>
        private ArsenalWindow m_ArsenalWindow;
        /// <summary>
        /// Онлайн база данных.
        /// </summary>
        private OnlineDatabase m_OnlineDatabase;

        [Header("Components")]
        /// <summary>
        /// Кнопка покупки.
        /// </summary>
        [SerializeField]
        private GameObject m_BtnBuy;
        /// <summary>
        /// Кнопка экипирования.
        /// </summary>
        [SerializeField]
        private GameObject m_BtnEquip;
        /// <summary>
        /// Надпись Экипировано.
        /// </summary>
        [SerializeField]
        private GameObject m_LblEquiped;
        /// <summary>
        /// Стоимость.
        /// </summary>
        [SerializeField]
        private Text m_Price;

        /// <summary>
        /// Старт.
        /// </summary>
        private void Start()
        {
            m_ArsenalWindow = FindObjectOfType<ArsenalWindow>();
            m_ArsenalWindow.EventActiveItemData.AddChangeListener(OnChangeCurrentData);
            m_OnlineDatabase = MonoSingleton<OnlineDatabase>.Instance;
            // Both listeners end in SetActiveRightButton, so the controls are recomputed whether
            // the selection changed or the profile did.
            m_OnlineDatabase.EventProfileUpdated.AddListener(OnUpdateProfile);
        }

        /// <summary>
        /// При смене выбранного элемента.
        /// </summary>
        private void OnChangeCurrentData()
        {
            SetActiveRightButton();
        }

        /// <summary>
        /// Обновляем локальный профиль.
        /// </summary>
        private void OnUpdateProfile()
        {
            SetActiveRightButton();
        }

        /// <summary>
        /// Установка костюма для игрока.
        /// </summary>
        public void OnClickEquipBtn()
        {
            ItemData itemData = m_ArsenalWindow.EventActiveItemData.Get();
            // Equipping reuses OnEndBuyItem as its callback, so it is followed by the same server
            // login as a purchase.
            StartCoroutine(m_OnlineDatabase.SetEquipment(itemData.Id, OnEndBuyItem));
        }

        /// <summary>
        /// При покупке предмета.
        /// </summary>
        public void OnClickBuyBtn()
        {
            ItemData itemData = m_ArsenalWindow.EventActiveItemData.Get();
            StartCoroutine(m_OnlineDatabase.BuyItem(itemData.Id, OnEndBuyItem));
        }

        /// <summary>
        /// При окончании покупки предмета.
        /// </summary>
        private void OnEndBuyItem()
        {
            // No follow-up callback is passed to the login.
            StartCoroutine(m_OnlineDatabase.LoginAtServer(null));
        }

        /// <summary>
        /// Установка активной кнопки.
        /// </summary>
        private void SetActiveRightButton()
        {
            ItemData itemData = m_ArsenalWindow.EventActiveItemData.Get();
            // While the window's active item is still its initial null, nothing is changed and the
            // controls keep their current state.
            if (itemData == null) return;
            m_Price.text = itemData.StoreData.Price.ToString();
            // There are three outcomes. An item that is not owned shows only Buy. An owned item
            // that is not equipped shows only Equip. An owned, equipped item shows only the
            // Equipped label. The price text is set in every case, even when Buy is hidden.
            if (m_OnlineDatabase.IsItemId(itemData.Id))
            {
                if (m_OnlineDatabase.IsEquipedItem(itemData.Id))
                {
                    m_BtnEquip.SetActive(false);
                    m_BtnBuy.SetActive(false);
                    m_LblEquiped.SetActive(true);
                }
                else
                {
                    m_BtnEquip.SetActive(true);
                    m_BtnBuy.SetActive(false);
                    m_LblEquiped.SetActive(false);
                }
            }
            else
            {
                m_BtnEquip.SetActive(false);
                m_BtnBuy.SetActive(true);
                m_LblEquiped.SetActive(false);
            }
        }
    }
}
