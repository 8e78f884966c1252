/*
 * Wires two serialized buttons so the inventory button requests the Normal inventory state and the
 * crafting button requests the Craft state, both through the InventoryController singleton's
 * SetState.Try after logging the click.
 */
using ET;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace UltimateSurvival.GUISystem
{
    public class TopMenu : MonoBehaviour
    {
        public RecipeSlot InspectedSlot { get; private set; }
        [HeaderAttribute("Buttons")]
        [SerializeField] private Button m_InventoryButton;
        [SerializeField] private Button m_CraftingButton;

        private void Awake()
        {
            // Both button fields must be assigned in the inspector before Awake runs, since
            // listeners are added to them here.
            m_InventoryButton.onClick.AddListener(On_InventoryClicked);
            m_CraftingButton.onClick.AddListener(On_CraftingClicked);
        }

        public void On_InventoryClicked()
        {
            Debug.Log("On_InventoryClicked");
            MonoSingleton<InventoryController>.Instance.SetState.Try(InventoryState.Normal);
        }
        public void On_CraftingClicked()
        {
            Debug.Log("On_CraftingClicked");
            MonoSingleton<InventoryController>.Instance.SetState.Try(InventoryState.Craft);
        }
    }
}
