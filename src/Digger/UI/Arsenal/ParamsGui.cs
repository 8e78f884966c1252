/*
 * Shows the name, distance, accuracy, ammunition and power of the weapon picked in the arsenal
 * window. Start finds the ArsenalWindow in the scene and subscribes to changes of its
 * EventActiveItemData. Each change copies the new ItemData's name and StoreData figures into the
 * five Text fields.
 */
namespace Digger.UI.Arsenal
{
    using UltimateSurvival;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Параметры Оружия.
    /// </summary>
    public class ParamsGui : MonoBehaviour
    {
        /// <summary>
        /// Окно арсенала.
        /// </summary>
        [Header("Links")]
        private ArsenalWindow m_ArsenalWindow;

        [Header("Components")]
        [SerializeField]
        private Text m_WeaponName;
        [SerializeField]
        private Text m_WeaponPower;
        [SerializeField]
        private Text m_WeaponAccuracy;
        [SerializeField]
        private Text m_WeaponDistance;
        [SerializeField]
        private Text m_WeaponAmmunition;

        /// <summary>
        /// Старт.
        /// </summary>
        private void Start()
        {
            m_ArsenalWindow = FindObjectOfType<ArsenalWindow>();
            // The labels keep their authored text until the window first changes the active item,
            // which happens once a selected catalog item is found in its item database.
            m_ArsenalWindow.EventActiveItemData.AddChangeListener(OnChangeCurrentItem);
        }

        /// <summary>
        /// При смене данных у выбранного элемента.
        /// </summary>
        private void OnChangeCurrentItem()
        {
            ItemData itemData = m_ArsenalWindow.EventActiveItemData.Get();
            m_WeaponName.text = itemData.Name;
            // Each figure is written with its type's default ToString, so no units, padding or
            // rounding are added here.
            m_WeaponDistance.text = itemData.StoreData.Distance.ToString();
            m_WeaponAccuracy.text = itemData.StoreData.Accuracy.ToString();
            m_WeaponAmmunition.text = itemData.StoreData.Ammunition.ToString();
            m_WeaponPower.text = itemData.StoreData.Power.ToString();
        }
    }
}
