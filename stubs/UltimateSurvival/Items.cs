// Survival kit replacement (small, not the kit): the item database, item data and item properties.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UltimateSurvival
{
    public class ItemDatabase : ScriptableObject
    {
        public List<ItemData> Items = new List<ItemData>();
        public bool FindItemByName(string name, out ItemData itemData) { itemData = Items.FirstOrDefault(i => i.Name == name); return itemData != null; }
        public bool FindItemById(int id, out ItemData itemData) { itemData = Items.FirstOrDefault(i => i.Id == id); return itemData != null; }
    }

    [Serializable]
    public class ItemData
    {
        public int Id;
        public string Name;
        public StoreData StoreData;
        /// <summary>The defaults of the item's properties.</summary>
        public List<ItemProperty.Value> PropertyValues = new List<ItemProperty.Value>();
    }

    public class ItemProperty
    {
        public enum Type { Int }

        public struct Int
        {
            public int Current, Default;
        }

        [Serializable]
        public class Value
        {
            Int m_Int;
            internal Action<Value> Changed;
            public Value(string name, int value) { Name = name; m_Int = new Int { Current = value, Default = value }; }
            public string Name { get; private set; }
            public Int Int { get { return m_Int; } }
            public void SetValue(Type type, object value)
            {
                if (type == Type.Int) m_Int = (Int)value;
                if (Changed != null) Changed(this);
            }
        }
    }

    public class SavableItem
    {
        readonly List<ItemProperty.Value> m_Properties;
        public Message<ItemProperty.Value> PropertyChanged = new Message<ItemProperty.Value>();

        public SavableItem(ItemData data)
        {
            ItemData = data;
            m_Properties = data.PropertyValues.Select(p => new ItemProperty.Value(p.Name, p.Int.Default) { Changed = PropertyChanged.Send }).ToList();
        }

        public ItemData ItemData { get; private set; }
        public string Name { get { return ItemData.Name; } }
        public ItemProperty.Value GetPropertyValue(string name) { return m_Properties.FirstOrDefault(p => p.Name == name); }
    }
}
