/*
 * Drives the arsenal's zoom/person toggle icon. Awake collects the ArsenalWindow,
 * MainMenuController and this object's UISprite. Start hides the icon and subscribes so that
 * selecting any item shows it, and entering the Arsenal window hides it again with the magnifier
 * sprite. A click flips the window's EventToogleZoome between 0 and 1 and picks the sprite from
 * the new value: 1 shows the person sprite, 0 the magnifier.
 */
namespace Digger.UI
{
    using PlayFab.ClientModels;
    using UltimateSurvival;
    using UnityEngine;

    public class ArsenalZoomBtn : MonoBehaviour
    {
        /// <summary>
        /// Данные Арсенала.
        /// </summary>
        private ArsenalWindow m_Arsenal;
        /// <summary>
        /// Иконка.
        /// </summary>
        private UISprite m_Icon;
        /// <summary>
        /// Главный контроллер.
        /// </summary>
        private MainMenuController m_MainMenuController;
        /// <summary>
        /// Иконка Лупы.
        /// </summary>
        private const string ZOOM = "magnifying-glass (1)";
        /// <summary>
        /// Иконка Персонажа.
        /// </summary>
        private const string PERSON = "person";

        /// <summary>
        /// Пробуждение.
        /// </summary>
        private void Awake()
        {
            m_Arsenal = FindObjectOfType<ArsenalWindow>();
            m_MainMenuController = FindObjectOfType<MainMenuController>();
            m_Icon = GetComponent<UISprite>();
        }

        /// <summary>
        /// Старт.
        /// </summary>
        private void Start()
        {
            // The icon stays hidden until the first EventSelectItem arrives.
            m_Icon.enabled = false;
            m_MainMenuController.CurrentWindow.AddChangeListener(OnChangeWindow);
            m_Arsenal.EventSelectItem.AddListener(OnSelectArsenalItem);
        }

        /// <summary>
        /// Вид иконки при обработке элемента.
        /// </summary>
        /// <param name="item">Элемент.</param>
        private void OnSelectArsenalItem(CatalogItem item)
        {
            m_Icon.enabled = true;
        }

        /// <summary>
        /// При смене окна.
        /// </summary>
        private void OnChangeWindow()
        {
            if (m_MainMenuController.CurrentWindow.Get() == "Arsenal")
            {
                // Only the icon is reset here. The window's EventToogleZoome keeps its last value.
                m_Icon.spriteName = ZOOM;
                m_Icon.enabled = false;
            }
        }

        /// <summary>
        /// Клик.
        /// </summary>
        private void OnClick()
        {
            // ToogleWindowMode must run first so the sprite reflects the new mode. For example,
            // from 0 it sets 1, and the first check then picks the person sprite.
            m_Arsenal.ToogleWindowMode();
            if (m_Arsenal.EventToogleZoome.Get() == 1)
            {
                m_Icon.spriteName = PERSON;
            }
            // The value is read again after the first check. A value other than 0 or 1 leaves the
            // sprite unchanged.
            if (m_Arsenal.EventToogleZoome.Get() == 0)
            {
                m_Icon.spriteName = ZOOM;
            }
        }


    }
}
