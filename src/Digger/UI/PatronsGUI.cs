/*
 * Keeps a label showing the equipped item's ammo as "charged/total". Awake subscribes to
 * equipped-item changes. Each change moves the property listener from the old item to the new one
 * and then redraws the label, so only the current item's updates reach it. Property changes redraw
 * the label only for the two ammo property names.
 */
using UltimateSurvival;
using UnityEngine;

namespace Digger.UI
{
    public class PatronsGUI : MonoBehaviour
    {

        #region Inspector
        [SerializeField]
        private UILabel Label;
       
        #endregion
        #region Fields
        private const string PATRONS_TEXT = "{0}/{1}";
        private const string AMMO_CHARGED = "Ammo Charged";
        private const string AMMO_TOTAL = "Ammo Total";

        private PlayerEventHandler Player;
        private SavableItem m_CurItem;
        #endregion
        #region Methods
        private void Awake()
        {
            Player = GameController.LocalPlayer;
            Player.EquippedItem.AddChangeListener(OnChangeEquipedItem);
        }

        private void OnChangeEquipedItem()
        {
            var item = Player.EquippedItem.Get();

            // Detaching before replacing stops the previous item from still driving the label
            // after it is unequipped.
            if (m_CurItem != null)
            {
                m_CurItem.PropertyChanged.RemoveListener(OnChangeItemProperty);
            }
            m_CurItem = item;
            // Unequipping to nothing clears the label.
            if (m_CurItem == null)
            {
                Label.text = string.Empty;
                return;
            }
            m_CurItem.PropertyChanged.AddListener(OnChangeItemProperty);

            UpdateAmmoText();
        }

        private void OnChangeItemProperty(ItemProperty.Value value)
        {
            if (value.Name == AMMO_TOTAL || value.Name == AMMO_CHARGED)
            {
                UpdateAmmoText();
            }
        }

        private void UpdateAmmoText()
        {
            ItemProperty.Value ammoTotal = m_CurItem.GetPropertyValue(AMMO_TOTAL);
            ItemProperty.Value ammoCharged = m_CurItem.GetPropertyValue(AMMO_CHARGED);

            // With 5 charged and 30 total, the label reads "5/30".
            Label.text = string.Format(PATRONS_TEXT, ammoCharged.Int.Current, ammoTotal.Int.Current);
        }
        #endregion
    }
}
