/*
 * Keeps the Equip button, Equipped label, Buy button, price label and achievement label in step
 * with the catalog item selected in the arsenal. It uses the ownership, equip, achievement and
 * currency checks of the PlayFabWrapper singleton. Awake finds the ArsenalWindow and
 * MainMenuController so that Start can subscribe through them. Selecting an item, an equip event
 * and the end of a purchase all rerun OnSelectArsenalItem. Switching to the Arsenal window hides
 * the controls until something is picked. A click equips the remembered item and, on success,
 * broadcasts EventItemEquiped.
 */
namespace Digger.UI
{
    using PlayFab.ClientModels;
    using UltimateSurvival;
    using UnityEngine;

    /// <summary>
    /// Кнопка Экипировать и Экипированно.
    /// </summary>
    public class ArsenalEquipBtn : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_EquipBtn;
        [SerializeField]
        private GameObject m_EquipedLbl;
        [SerializeField]
        private GameObject m_BuyBtn;
        [SerializeField]
        private UILabel m_ItemCostLbl;
        [SerializeField]
        private GameObject m_AchiveLbl;
        /// <summary>
        /// Текущий элемент.
        /// </summary>
        private CatalogItem m_CurrentItem;

        /// <summary>
        /// Данные Арсенала.
        /// </summary>
        private ArsenalWindow m_Arsenal;
        /// <summary>
        /// Главный контроллер.
        /// </summary>
        private MainMenuController m_MainMenuController;

        /// <summary>
        /// Пробуждение.
        /// </summary>
        private void Awake()
        {
            // These references are looked up in Awake so they already exist when Start subscribes
            // through them.
            m_Arsenal = FindObjectOfType<ArsenalWindow>();
            m_MainMenuController = FindObjectOfType<MainMenuController>();
        }

        /// <summary>
        /// Старт.
        /// </summary>
        private void Start()
        {
            m_MainMenuController.CurrentWindow.AddChangeListener(OnChangeWindow);
            m_Arsenal.EventSelectItem.AddListener(OnSelectArsenalItem);
            m_Arsenal.EventItemEquiped.AddListener(OnEquipItem);
            // Only the end of a purchase matters here, because ownership and currency can change
            // once it completes.
            MonoSingleton<PlayFabWrapper>.Instance.PurchaseProcess.AddStopListener(OnStopPurchase);
        }

        /// <summary>
        /// Смена надетого предмета.
        /// </summary>
        private void OnEquipItem()
        {
            OnSelectArsenalItem(m_CurrentItem);
        }

        /// <summary>
        /// При окончании покупки.
        /// </summary>
        private void OnStopPurchase()
        {
            OnSelectArsenalItem(m_CurrentItem);
        }

        /// <summary>
        /// При смене окна.
        /// </summary>
        private void OnChangeWindow()
        {
            // The window name must equal "Arsenal" exactly. On entering, four controls are hidden
            // and the cost label keeps its text.
            if (m_MainMenuController.CurrentWindow.Get() == "Arsenal")
            {
                m_EquipedLbl.SetActive(false);
                m_EquipBtn.SetActive(false);
                m_BuyBtn.SetActive(false);
                m_AchiveLbl.SetActive(false);
            }
        }

        /// <summary>
        /// Клик.
        /// </summary>
        public void OnClick()
        {
            // EquipItem's result decides whether the change is announced. When it is, this class's
            // OnEquipItem and each grid slot's OnEquipItem refresh their views.
            bool endAction = MonoSingleton<PlayFabWrapper>.Instance.EquipItem(m_CurrentItem);
            if (endAction)
            {
                m_Arsenal.EventItemEquiped.Send();
            }
        }

        /// <summary>
        /// Вид кнопки при обработке элемента.
        /// </summary>
        /// <param name="item">Элемент.</param>
        private void OnSelectArsenalItem(CatalogItem item)
        {
            // The item is stored so later refreshes, after an equip or a finished purchase, can
            // redraw without a new selection.
            m_CurrentItem = item;
            var currentPlayFabWrapper = MonoSingleton<PlayFabWrapper>.Instance;
            // Owned items choose between Equip and Equipped. Unowned items show either the
            // achievement label or the Buy button, never both.
            if (currentPlayFabWrapper.IsInInventory(item.ItemId))
            {
                m_AchiveLbl.SetActive(false);
                m_BuyBtn.SetActive(false);
                if (currentPlayFabWrapper.IsEquiped(item.ItemId))
                {
                    m_EquipBtn.SetActive(false);
                    m_EquipedLbl.SetActive(true);
                }
                else
                {
                    m_EquipBtn.SetActive(true);
                    m_EquipedLbl.SetActive(false);
                }
            }
            else
            {
                m_EquipBtn.SetActive(false);
                m_EquipedLbl.SetActive(false);
                // Achievement items get no Buy button and no price.
                if (currentPlayFabWrapper.IsAchievmentItem(m_CurrentItem))
                {
                    m_AchiveLbl.SetActive(true);
                    m_BuyBtn.SetActive(false);
                }
                else
                {
                    m_AchiveLbl.SetActive(false);
                    m_BuyBtn.SetActive(true);
                    // If the player lacks the virtual currency, Buy stays visible but is disabled
                    // rather than hidden.
                    if (!currentPlayFabWrapper.HasVcToBuyItem(m_CurrentItem))
                    {
                        m_BuyBtn.GetComponent<UIButton>().isEnabled = false;
                    }
                    else
                    {
                        m_BuyBtn.GetComponent<UIButton>().isEnabled = true;
                    }
                    // An item with no "GD" price has no price to show, as in the grid slot.
                    m_ItemCostLbl.text = item.VirtualCurrencyPrices.ContainsKey("GD") ? string.Format("{0}", item.VirtualCurrencyPrices["GD"]) : string.Empty;
                }
            }
        }

    }
}
