// Survival kit replacement (small, not the kit): the event types that the game's objects talk through.
using System;
using System.Collections.Generic;

namespace UltimateSurvival
{
    public class Message
    {
        List<Action> m_Listeners = new List<Action>();
        public void AddListener(Action listener) { m_Listeners.Add(listener); }
        public void RemoveListener(Action listener) { m_Listeners.Remove(listener); }
        public void RemoveListener() { m_Listeners.Clear(); }
        public void Send() { foreach (var l in m_Listeners.ToArray()) l(); }
    }

    public class Message<T>
    {
        List<Action<T>> m_Listeners = new List<Action<T>>();
        public void AddListener(Action<T> listener) { m_Listeners.Add(listener); }
        public void RemoveListener(Action<T> listener) { m_Listeners.Remove(listener); }
        public void RemoveListener() { m_Listeners.Clear(); }
        public void Send(T message) { foreach (var l in m_Listeners.ToArray()) l(message); }
    }

    public class Value<T>
    {
        T m_Value;
        Message m_Changed = new Message();
        public Value(T initialValue) { m_Value = initialValue; }
        public T Get() { return m_Value; }
        /// <summary>Tells the change listeners only when the value differs.</summary>
        public void Set(T value) { if (!EqualityComparer<T>.Default.Equals(m_Value, value)) SetAndForceUpdate(value); }
        public void SetAndForceUpdate(T value) { m_Value = value; m_Changed.Send(); }
        public void SetAndDontUpdate(T value) { m_Value = value; }
        public void AddChangeListener(Action listener) { m_Changed.AddListener(listener); }
    }

    public class Activity
    {
        Func<bool> m_Tryer;
        Message m_Start = new Message(), m_Stop = new Message();
        public bool Active { get; private set; }
        public void SetStartTryer(Func<bool> tryer) { m_Tryer = tryer; }
        public bool TryStart()
        {
            if (Active || (m_Tryer != null && !m_Tryer())) return false;
            ForceStart();
            return true;
        }
        public void ForceStart() { Active = true; m_Start.Send(); }
        public void ForceStop() { Active = false; m_Stop.Send(); }
        public void AddStartListener(Action listener) { m_Start.AddListener(listener); }
        public void AddStopListener(Action listener) { m_Stop.AddListener(listener); }
    }

    public class Attempt
    {
        Func<bool> m_Tryer;
        Message m_Listeners = new Message();
        public void SetTryer(Func<bool> tryer) { m_Tryer = tryer; }
        public void AddListener(Action listener) { m_Listeners.AddListener(listener); }
        public bool Try()
        {
            if (m_Tryer != null && !m_Tryer()) return false;
            m_Listeners.Send();
            return true;
        }
    }

    public class Attempt<T>
    {
        Message<T> m_Listeners = new Message<T>();
        public void AddListener(Action<T> listener) { m_Listeners.AddListener(listener); }
        public bool Try(T arg) { m_Listeners.Send(arg); return true; }
    }

    public class Attempt<T, V>
    {
        List<Action<T, V>> m_Listeners = new List<Action<T, V>>();
        public void AddListener(Action<T, V> listener) { m_Listeners.Add(listener); }
        public bool Try(T item, V notify) { foreach (var l in m_Listeners.ToArray()) l(item, notify); return true; }
    }
}
