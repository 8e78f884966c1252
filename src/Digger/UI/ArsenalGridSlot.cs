/*
 * Draws one cell of the arsenal grid: icon, name, price, selection frame and an equipped mark.
 * ScrollGui creates the cells and calls the three-argument Setup with a catalog item, itself and
 * the ArsenalWindow. That Setup stores both and subscribes to the scroll's ClearSelect and the
 * window's EventItemEquiped. A click sends ClearSelect so every subscribed cell hides its frame,
 * then sends the item through EventSelectItem and shows its own frame. The ItemData overload of
 * Setup fills only the icon, name and price.
 */
namespace Digger.UI
{
    using PlayFab.ClientModels;
    using UltimateSurvival;
    using UnityEngine;

    /// <summary>
    /// Ячейка для Уlастпуля.
    /// </summary>
    public class ArsenalGridSlot : MonoBehaviour
    {
        [SerializeField]
        private UILabel m_ItemName;
        [SerializeField]
        private UILabel m_CostLbl;
        [SerializeField]
        private GameObject m_Equipped;
        [SerializeField]
        private UISprite m_Icon;
        [SerializeField]
        private UISprite m_Select;
        /// <summary>
        /// Данные.
        /// </summary>
        private ItemData m_Item;
        /// <summary>
        /// Данные.
        /// </summary>
        private CatalogItem m_CatalogItem;
        /// <summary>
        /// Скролл.
        /// </summary>
        private ScrollGui m_Scroll;
        /// <summary>
        /// Данные Арсенала.
        /// </summary>
        private ArsenalWindow m_ArsenalWindow;
        /// <summary>
        /// Формат цены.
        /// </summary>
        private const string PRICE_TEXT = "{0}";

        /// <summary>
        /// Старть.
        /// </summary>
        private void Start()
        {
        }

        /// <summary>
        /// Уничтожение.
        /// </summary>
        private void OnDestroy()
        {
            // This depends on m_ArsenalWindow having been set by the three-argument Setup.
            m_ArsenalWindow.EventItemEquiped.RemoveListener(OnEquipItem);
        }

        /// <summary>
        /// Клик.
        /// </summary>
        public void OnClick()
        {
            // The order matters. Clearing first hides every frame, including this cell's own,
            // before this cell turns its frame back on.
            m_Scroll.ClearSelect.Send();
            m_ArsenalWindow.EventSelectItem.Send(m_CatalogItem);
            m_Select.gameObject.SetActive(true);
        }

        /// <summary>
        /// Выбор элемента.
        /// </summary>
        public void OnSelectSlot()
        {
            m_Select.gameObject.SetActive(false);
        }

        /// <summary>
        /// Настройка.
        /// </summary>
        /// <param name="item">Элемент.</param>
        public void Setup(ItemData item)
        {
            m_Item = item;
            m_Icon.spriteName = item.StoreData.IconName;
            m_ItemName.text = item.Name;
            // PRICE_TEXT is "{0}", so the price appears as the bare number.
            m_CostLbl.text = string.Format(PRICE_TEXT, item.StoreData.Price);
        }

        /// <summary>
        /// Смена надетого предмета.
        /// </summary>
        private void OnEquipItem()
        {
            // Re-reads the equip state each time any item is equipped, so a previously marked cell
            // loses its mark.
            bool result = MonoSingleton<PlayFabWrapper>.Instance.IsEquiped(m_CatalogItem.ItemId);
            if (result)
            {
                m_Equipped.SetActive(true);
            }
            else
            {
                m_Equipped.SetActive(false);
            }
        }

        /// <summary>
        /// Настройка.
        /// </summary>
        /// <param name="item">Элемент.</param>
        /// <param name="scroll">Элемент.</param>
        public void Setup(CatalogItem item, ScrollGui scroll, ArsenalWindow window)
        {
            m_Scroll = scroll;
            m_ArsenalWindow = window;
            m_Scroll.ClearSelect.AddListener(OnSelectSlot);
            m_ArsenalWindow.EventItemEquiped.AddListener(OnEquipItem);
            m_CatalogItem = item;
            m_Icon.spriteName = item.ItemImageUrl;
            m_ItemName.text = item.DisplayName;
            // For example, an unowned item priced 150 in "GD" shows "150". An owned item with a
            // "GD" price gets its text set but is hidden below.
            if (item.VirtualCurrencyPrices.ContainsKey("GD"))
            {
                m_CostLbl.text = string.Format(PRICE_TEXT, item.VirtualCurrencyPrices["GD"]);
            }
            else
            {
                m_CostLbl.gameObject.SetActive(false);
            }

            var currentPlayFabWrapper = MonoSingleton<PlayFabWrapper>.Instance;
            // Owned and achievement items never show a price, nor do items without a "GD" price.
            if (currentPlayFabWrapper.IsInInventory(item.ItemId) || currentPlayFabWrapper.IsAchievmentItem(item))
            {
                m_CostLbl.gameObject.SetActive(false);
            }
            else if (item.VirtualCurrencyPrices.ContainsKey("GD"))
            {
                // The label is shown again only when there is a "GD" price to show.
                m_CostLbl.gameObject.SetActive(true);
            }

            if (currentPlayFabWrapper.IsEquiped(item.ItemId))
            {
                m_Equipped.SetActive(true);
            }
            else
            {
                m_Equipped.SetActive(false);
            }
        }
    }
}
