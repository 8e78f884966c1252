/*
 * Builds the arsenal's scrolling grid of item cells. The catalog-item FillSlider sends
 * ClearSelect, destroys the grid's children and instantiates one prefab per item. It then lays out
 * the grid, resets the scroll view and passes item i to the i-th child's ArsenalGridSlot.
 * ClearAllSliders empties the grid without refilling it. The public ClearSelect message is shared
 * with the cells, which subscribe to it in Setup and send it when clicked.
 */
namespace Digger.UI
{
    using System.Collections.Generic;
    using PlayFab.ClientModels;
    using UltimateSurvival;
    using UnityEngine;

    /// <summary>
    /// Скроллинг Таблицы Элементов.
    /// </summary>
    public class ScrollGui : MonoBehaviour
    {
        [Header("Resources")]
        [SerializeField]
        private GameObject m_GridPrefab;
        [Header("Compoments")]
        [SerializeField]
        private UIGrid m_Grid;

        /// <summary>
        /// The grid's GameObject is the parent that every new cell is added under.
        /// </summary>
        private GameObject m_GridObject;
        private UIScrollView m_ScrollView;

        /// <summary>
        /// Handed to each cell in Setup so that cells can send and receive the window's events.
        /// </summary>
        private ArsenalWindow m_ArsenalWindow;

        /// <summary>
        /// Буфер для отмены выбранного предмета.
        /// </summary>
        public Message ClearSelect = new Message();

        /// <summary>
        /// Пробуждение.
        /// </summary>
        private void Awake()
        {
            m_ArsenalWindow = FindObjectOfType<ArsenalWindow>();
            m_ScrollView = GetComponent<UIScrollView>();
            m_GridObject = m_Grid.gameObject;
        }

        /// <summary>
        /// Инициализация.
        /// </summary>
        /// <param name="newLength">Нужное количество элементов.</param>
        private void SetupSlider(int newLength)
        {
            List<Transform> children = m_Grid.GetChildList();
            int currentLength = children.Count;
            NGUITools.DestroyChildren(m_GridObject.transform);
            // This runs before the new cells are set up, because each cell's Setup subscribes its
            // OnSelectSlot to ClearSelect.
            ClearSelect.RemoveListener();
            for (int i = 0; i < newLength; i++)
            {
                // The prefab must carry an ArsenalGridSlot, since SetupItemsToSlider fetches that
                // component from each child.
                NGUITools.AddChild(m_GridObject, m_GridPrefab);
            }
            // The scroll view is reset on both sides of the grid's Reposition so its position is
            // recalculated after the new cells are laid out.
            m_ScrollView.ResetPosition();
            m_Grid.Reposition();
            m_ScrollView.ResetPosition();
        }

        /// <summary>
        /// Удаляем все ячейки в таблице.
        /// </summary>
        public void ClearAllSliders()
        {
            NGUITools.DestroyChildren(m_GridObject.transform);
            ClearSelect.RemoveListener();
            m_Grid.Reposition();
        }

        /// <summary>
        /// Добавление предметов к ячейкам.
        /// </summary>
        /// <param name="items"> Список предметов.</param>
        private void SetupItemsToSlider(List<CatalogItem> items)
        {
            List<Transform> children = m_Grid.GetChildList();
            for (int i = 0; i < items.Count; i++)
            {
                // Item i goes to child i. This needs at least items.Count children, which
                // SetupSlider creates just before.
                children[i].GetComponent<ArsenalGridSlot>().Setup(items[i], this, m_ArsenalWindow);
            }
        }

        /// <summary>
        /// Добавление предметов к ячейкам.
        /// </summary>
        /// <param name="items">Массив предметов.</param>
        private void SetupItemsToSlider(ItemData[] items)
        {
            List<Transform> children = m_Grid.GetChildList();
            for (int i = 0; i < items.Length; i++)
            {
                children[i].GetComponent<ArsenalGridSlot>().Setup(items[i]);
            }
        }

        /// <summary>
        /// Заполняем ячейки Арсенала.
        /// </summary>
        /// <param name="items">Элементы.</param>
        public void FillSlider(ItemData[] items)
        {
            SetupSlider(items.Length);
            SetupItemsToSlider(items);
        }

        /// <summary>
        /// Заполняем ячейки Арсенала.
        /// </summary>
        /// <param name="items">Элементы.</param>
        public void FillSlider(List<CatalogItem> items)
        {
            // Sent while the old cells still exist, so their selection frames are hidden before
            // the grid is rebuilt.
            ClearSelect.Send();
            SetupSlider(items.Count);
            SetupItemsToSlider(items);
        }
    }
}
