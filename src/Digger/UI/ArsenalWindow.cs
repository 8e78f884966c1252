namespace Digger.UI
{
    using System.Collections.Generic;
    using PlayFab.ClientModels;
    using UltimateSurvival;
    using UnityEngine;

    /// <summary>
    /// Окно арсенала.
    /// </summary>
    public class ArsenalWindow : BaseWindow
    {
        /// <summary>
        /// Assigned in the inspector.
        /// </summary>
        [Header("Links")]
        [SerializeField]
        private ItemDatabase m_ItemData;
        /// <summary>
        /// Главный контроллер.
        /// </summary>
        private MainMenuController m_MainMenuController;
        [Header("Components")]
        [SerializeField]
        private ScrollGui m_Slider;
        [SerializeField]
        private UIButton m_LeftRotate;
        [SerializeField]
        private UIButton m_RightRotate;
        [Header("Variables")]
        /// <summary>
        /// Данные элементов.
        /// </summary>
        private ItemData[] m_Items;
        /// <summary>
        /// Текущий элемент.
        /// </summary>
        private CatalogItem m_CurrentItem;
        [Header("Events")]
        /// <summary>
        /// Когда окно будет открыто.
        /// </summary>
        public Value<ItemData> EventActiveItemData = new Value<ItemData>(null);
        /// <summary>
        /// Выбрать элемент.
        /// </summary>
        public Message<CatalogItem> EventSelectItem = new Message<CatalogItem>();
        /// <summary>
        /// Был выбран элмемент.
        /// </summary>
        public Message EventItemEquiped = new Message();
        /// <summary>
        /// Смена категории оружия.
        /// </summary>
        public Value<string> EventWeaponCategory = new Value<string>("Pistol");
        /// <summary>
        /// Смена угла поворота.
        /// </summary>
        public Value<float> EventRotateDelta = new Value<float>(0f);
        /// <summary>
        /// Тумблер. Задать предмет в резим зума или в режим отдаления.
        /// 0 - Zoom
        /// 1 - Person
        /// </summary>
        public Value<int> EventToogleZoome = new Value<int>(0);

        /// <summary>
        /// Часть кода пробуждено.
        /// </summary>
        private void Awake()
        {
            // Resolved in Awake because Start subscribes to its CurrentWindow.
            m_MainMenuController = FindObjectOfType<MainMenuController>();
        }

        /// <summary>
        /// Обновление.
        /// </summary>
        private void FixedUpdate()
        {
            // Polled in FixedUpdate so a held button keeps rotating: each physics step forces a
            // delta of 2 degrees left or -2 right, and both held cancel nothing but send both
            // values.
            if (m_LeftRotate.state == UIButtonColor.State.Pressed)
            {
                // SetAndForceUpdate notifies listeners even when the value equals the previous
                // one, which a repeated 2f would otherwise not.
                EventRotateDelta.SetAndForceUpdate(2f);
            }
            if (m_RightRotate.state == UIButtonColor.State.Pressed)
            {
                EventRotateDelta.SetAndForceUpdate(-2f);
            }
        }

        /// <summary>
        /// Нажатие на кнопку поворота влево.
        /// </summary>
        public void OnLeftBtn()
        {
            Debug.Log("RotateLeft");
        }

        /// <summary>
        /// Нажатие на кнопку поворота вправо.
        /// </summary>
        public void OnRightBtn()
        {
            Debug.Log("RotateRight");
        }

        /// <summary>
        /// Нажатие на кнопку экипиривания предмета.
        /// </summary>
        public void OnEquipBtnClick()
        {
            bool endAction = MonoSingleton<PlayFabWrapper>.Instance.EquipItem(m_CurrentItem);
            if (endAction)
            {
                EventItemEquiped.Send();
            }
        }

        /// <summary>
        /// Нажатие на кнопку покупки предмета.
        /// </summary>
        public void OnPurchaseBtnClick()
        {
            MonoSingleton<PlayFabWrapper>.Instance.PurchaseItem(m_CurrentItem);
        }

        /// <summary>
        /// Старт.
        /// </summary>
        public override void Start()
        {
            // Base start runs before subscribing so the window is set up before any window change
            // arrives.
            base.Start();
            m_MainMenuController.CurrentWindow.AddChangeListener(OnChangeWindow);
            EventWeaponCategory.AddChangeListener(OnChangeCurrentWeaponCategory);
            EventSelectItem.AddListener(OnSelectItem);
        }

        /// <summary>
        /// Выбран элемент.
        /// </summary>
        /// <param name="item">Элемент.</param>
        private void OnSelectItem(CatalogItem item)
        {
            m_CurrentItem = item;
            ItemData itemData;
            if (m_ItemData.FindItemByName(item.ItemId, out itemData)) EventActiveItemData.Set(itemData);
        }

        /// <summary>
        /// Включен.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("OnEnable");
        }

        /// <summary>
        /// Дистанция до камеры.
        /// </summary>
        public void ToogleWindowMode()

        {
            // Only 0 and 1 toggle; any other value is left unchanged.
            if (EventToogleZoome.Get() == 0)
            {
                EventToogleZoome.SetAndForceUpdate(1);
            }
            else if (EventToogleZoome.Get() == 1)
            {
                EventToogleZoome.SetAndForceUpdate(0);
            }
        }

        /// <summary>
        /// Смена окна.
        /// </summary>
        private void OnChangeWindow()
        {
            if (m_MainMenuController.CurrentWindow.Get() == "Arsenal")
            {
                // The category is set without notifying so OnChangeCurrentWeaponCategory does not
                // fill the grid a second time; the fill is done directly below.
                EventWeaponCategory.SetAndDontUpdate("pistol");
                FillWeaponSliders("pistol");

            }
            if (m_MainMenuController.CurrentWindow.Get() == "Main")
            {
                // Leaving to the main menu destroys all slots, which also drops their ClearSelect
                // listeners.
                m_Slider.ClearAllSliders();
            }
        }

        /// <summary>
        /// Смена контролирующей категории.
        /// </summary>
        private void OnChangeCurrentWeaponCategory()
        {
            FillWeaponSliders(EventWeaponCategory.Get());
        }

        /// <summary>
        /// Заполнение слайдера элементами.
        /// </summary>
        /// <param name="category">Категория.</param>
        public void FillWeaponSliders(string category)
        {
            // The category string is passed as a catalog tag, so the casing used by CategoryButton
            // must match the catalog's tags.
            List<CatalogItem> items = MonoSingleton<PlayFabWrapper>.Instance.GetItemsFromCatalogWithTag(category);
            m_Slider.FillSlider(items);
        }
    }
}
