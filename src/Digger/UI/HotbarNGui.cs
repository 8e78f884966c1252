/*
 * Awake wires each slot's button once; Setup can then relabel the slots from any list, as often as
 * needed.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;

namespace Digger.UI
{
    /// <summary>
    /// Hotbar: each slot shows an item's name; a press on slot i sends EventOnPressedSlot(i).
    /// </summary>
    public class HotbarNGui : MonoBehaviour
    {
        [SerializeField] private UILabel[] m_Slots;

        public Message<int> EventOnPressedSlot = new Message<int>();

        private void Awake()
        {
            for (int i = 0; i < m_Slots.Length; i++)
            {
                // A copy per pass: capturing i itself would make every click send m_Slots.Length.
                int ind = i;
                m_Slots[i].GetComponent<UIButton>().onClick.Add(new EventDelegate(() => EventOnPressedSlot.Send(ind)));
            }
        }

        public void Setup(List<SavableItem> items)
        {
            for (int i = 0; i < m_Slots.Length; i++)
            {
                // Items beyond the slots are not shown; slots past the list are blanked.
                m_Slots[i].text = i < items.Count ? items[i].Name : "";
            }
        }
    }
}
