/*
 * Builds the local player's weapon hotbar and keeps it stocked. It looks up three equipment names
 * in the item database and creates one hotbar item per match. Hotbar slot presses equip the item
 * at that index. When the equipped weapon runs dry, the next item with ammo is equipped. On
 * respawn, every item's ammo is reset to its defaults. Awake caches the shared references that
 * Start and the handlers then use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;
using Digger.Database;
using Digger.UI;


namespace Digger.Game
{
    public class EquipmentController : MonoBehaviour
    {
        #region Variables

        [Header("Links")]
        [SerializeField] private ItemDatabase   m_ItemDatabase;
        private OnlineDatabase                  m_OnlineDatabase;
        PlayerEventHandler                      m_PlayerEvents;
        [Header("Components")]
        private HotbarNGui                      m_HotbarGui;
        private FPHitscan                       m_CurrentEquipedItem;
        [Header("Variables")]
        private List<SavableItem>               m_HotbarCollection = new List<SavableItem> ();
        
        #endregion

        #region Implementation

        private void Awake ()
        {
            m_OnlineDatabase = GameController.OnlineDatabase;
            m_PlayerEvents   = GameController.LocalPlayer;

            m_HotbarGui = FindObjectOfType<HotbarNGui>();
        }

        private void Start ()
        {
            // Subscribes before the hotbar is built, so the first equip already wires up the
            // empty-ammo handler.
            m_PlayerEvents.EquippedWeapon.AddChangeListener(OnChangeEquipmentWeapon);

            m_HotbarGui.EventOnPressedSlot.AddListener((ind) => { OnPressedHotbarSlotUI(ind); });

            m_PlayerEvents.Respawn.AddListener(On_Respawn);

            SetupHotbarCollection();
            m_HotbarGui.Setup(m_HotbarCollection);
        }

        private void On_Respawn ()
        {
            // Resets both ammo counters on every hotbar item to their default values and writes
            // the changed values back with SetValue.
            foreach (var hot in m_HotbarCollection)
            {
                var     TotalAmmoProp       = hot.GetPropertyValue("Ammo Total");
                var     ChargedAmmoProp     = hot.GetPropertyValue("Ammo Charged");

                var     ChargedAmmoInt      = ChargedAmmoProp.Int;
                var     TotalAmmoInt        = TotalAmmoProp.Int;

                ChargedAmmoInt.Current      = ChargedAmmoInt.Default;
                TotalAmmoInt.Current        = TotalAmmoInt.Default;

                TotalAmmoProp.SetValue(   ItemProperty.Type.Int,  TotalAmmoInt  );
                ChargedAmmoProp.SetValue( ItemProperty.Type.Int,  ChargedAmmoInt);
            }
        }

        private void OnChangeEquipmentWeapon ()
        {
            // Detaches from the previous weapon first, so only the currently equipped weapon can
            // trigger OnEmptyAmmo.
            if (m_CurrentEquipedItem != null)
            {
                m_CurrentEquipedItem.EventEmptyAmmo.RemoveListener(OnEmptyAmmo);
            }

            m_CurrentEquipedItem = GameController.LocalPlayer.EquippedWeapon.Get();

            if (m_CurrentEquipedItem != null)
            {
                m_CurrentEquipedItem.EventEmptyAmmo.AddListener(OnEmptyAmmo);
            }
        }

        private void OnEmptyAmmo (FPWeaponBase weapon)
        {
            ItemProperty.Value      TotalAmmoValue, ChargedValue;

            // Scans the hotbar in order (pistol, main, sniper) and equips the first item with any
            // total or charged ammo left. If every item is at zero, nothing changes.
            foreach (var hot in m_HotbarCollection)
            {
                TotalAmmoValue  = hot.GetPropertyValue("Ammo Total");
                ChargedValue    = hot.GetPropertyValue("Ammo Charged");

                if (TotalAmmoValue.Int.Current <= 0 && ChargedValue.Int.Current <= 0)
                {
                    continue;
                }

                m_PlayerEvents.ChangeEquippedItem.Try(hot, notify: false);
                break;
            }
        }

        private void OnPressedHotbarSlotUI (int ind)
        {
            // The index comes straight from the GUI slot. SetupSlot skips items it cannot find, so
            // the list can hold fewer than three entries.
            m_PlayerEvents.ChangeEquippedItem.Try(m_HotbarCollection[ind], notify: false);
        }

        /// <summary>
        /// The slot order follows the call order below: pistol, main, sniper.
        /// </summary>
        private void SetupHotbarCollection ()
        {
            ItemData pistol, main,sniper;
            m_ItemDatabase.FindItemByName(MonoSingleton<PlayFabWrapper>.Instance.PlayerEquipment.pistol, out pistol);
            m_ItemDatabase.FindItemByName(MonoSingleton<PlayFabWrapper>.Instance.PlayerEquipment.main, out main);
            m_ItemDatabase.FindItemByName(MonoSingleton<PlayFabWrapper>.Instance.PlayerEquipment.sniper, out sniper);
            Debug.Log(MonoSingleton<PlayFabWrapper>.Instance.PlayerEquipment.main);

            SetupSlot(pistol.Id);
            SetupSlot(main.Id);
            SetupSlot(sniper.Id);
        }

        private void SetupSlot (int id)
        {
            ItemData item = null;

            // Only ids found in the database are added, so a missing item leaves no gap in the
            // list.
            if (m_ItemDatabase.FindItemById(id, out item))
            {
                m_HotbarCollection.Add(new SavableItem(item));
            }
        }

        #endregion
    }
}
