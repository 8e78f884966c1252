// Survival kit replacement (small, not the kit): the player's event hub, health data, singletons and weapons.
using System.Linq;
using UnityEngine;

namespace UltimateSurvival
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_Instance;
        /// <summary>The one T in the scene, made on first use when there is none.</summary>
        public static T Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                return s_Instance;
            }
        }
    }

    public class HealthEventData
    {
        public HealthEventData(float delta, MonoBehaviour damager = null, Vector3 hitPoint = default(Vector3), Vector3 hitDirection = default(Vector3))
        {
            Delta = delta;
            HitPoint = hitPoint;
            HitDirection = hitDirection;
        }
        public float Delta { get; private set; }
        public Vector3 HitPoint { get; private set; }
        public Vector3 HitDirection { get; private set; }
    }

    public interface IDamageable
    {
        void ReceiveDamage(HealthEventData damageData);
    }

    public class PlayerEventHandler : MonoBehaviour
    {
        public Value<float> Health = new Value<float>(100);
        public Attempt<HealthEventData> ChangeHealth = new Attempt<HealthEventData>();
        public Attempt Heal = new Attempt();
        public Message Death = new Message();
        public Message Respawn = new Message();
        public Value<Vector2> MovementInput = new Value<Vector2>(new Vector2());
        public Value<float> BodyRotation = new Value<float>(0);
        public Value<SavableItem> EquippedItem = new Value<SavableItem>(null);
        public Value<FPHitscan> EquippedWeapon = new Value<FPHitscan>(null);
        public Attempt<SavableItem, bool> ChangeEquippedItem = new Attempt<SavableItem, bool>();
        public Activity Reload = new Activity();
        public Activity Aim = new Activity();

        void Awake()
        {
            ChangeHealth.AddListener(OnChangeHealth);
            Respawn.AddListener(() => Health.Set(100));
            ChangeEquippedItem.AddListener(OnChangeEquippedItem);
            Reload.SetStartTryer(() => { var w = EquippedWeapon.Get(); return w != null && w.AmmoTotal > 0 && w.AmmoCharged < w.MagazineSize; });
            Aim.SetStartTryer(() => EquippedWeapon.Get() != null && EquippedWeapon.Get().m_AimMode);
        }

        /// <summary>Health stays within 0..100; reaching 0 is death.</summary>
        void OnChangeHealth(HealthEventData data)
        {
            float before = Health.Get();
            Health.Set(System.Math.Max(0, System.Math.Min(100, before + data.Delta)));
            if (before > 0 && Health.Get() == 0) Death.Send();
        }

        /// <summary>The weapon is the player's FPHitscan child named as the item; only it stays active.</summary>
        void OnChangeEquippedItem(SavableItem item, bool notify)
        {
            var weapons = transform.Cast<Transform>().Select(t => t.GetComponent<FPHitscan>()).Where(w => w != null).ToList();
            var weapon = weapons.FirstOrDefault(w => w.name == item.Name);
            foreach (var w in weapons) w.gameObject.SetActive(w == weapon);
            if (weapon != null) weapon.m_Item = item;
            EquippedItem.Set(item);
            EquippedWeapon.Set(weapon);
        }
    }

    public class FPWeaponBase : MonoBehaviour { }

    public class FPHitscan : FPWeaponBase
    {
        public bool m_AimMode;
        public FPHitscanAnimator m_HitscanAnimator;
        public Message<FPWeaponBase> EventEmptyAmmo = new Message<FPWeaponBase>();
        internal SavableItem m_Item;

        public int AmmoCharged { get { return m_Item.GetPropertyValue("Ammo Charged").Int.Current; } }
        public int AmmoTotal { get { return m_Item.GetPropertyValue("Ammo Total").Int.Current; } }
        internal int MagazineSize { get { return m_Item.GetPropertyValue("Ammo Charged").Int.Default; } }

        /// <summary>Fires one round; EventEmptyAmmo when the shot leaves no ammo at all.</summary>
        public void Shoot()
        {
            if (AmmoCharged == 0) return;
            SetAmmo(AmmoCharged - 1, AmmoTotal);
            if (AmmoCharged == 0 && AmmoTotal == 0) EventEmptyAmmo.Send(this);
        }

        internal void SetAmmo(int charged, int total)
        {
            var c = m_Item.GetPropertyValue("Ammo Charged"); var ci = c.Int; ci.Current = charged;
            var t = m_Item.GetPropertyValue("Ammo Total"); var ti = t.Int; ti.Current = total;
            c.SetValue(ItemProperty.Type.Int, ci);
            t.SetValue(ItemProperty.Type.Int, ti);
        }
    }

    public class FPHitscanAnimator : MonoBehaviour
    {
        public float m_ReloadDuration = 1.5f;
        /// <summary>Runs from 0 to 1 over a reload of this weapon.</summary>
        public float ReloadingNormalizeTime { get; private set; }

        void Update()
        {
            var weapon = GetComponent<FPHitscan>();
            var player = transform.parent.GetComponent<PlayerEventHandler>();
            if (!player.Reload.Active || player.EquippedWeapon.Get() != weapon) { ReloadingNormalizeTime = 0; return; }
            ReloadingNormalizeTime = System.Math.Min(1, ReloadingNormalizeTime + Time.deltaTime / m_ReloadDuration);
            if (ReloadingNormalizeTime < 1) return;
            int load = System.Math.Min(weapon.MagazineSize - weapon.AmmoCharged, weapon.AmmoTotal);
            weapon.SetAmmo(weapon.AmmoCharged + load, weapon.AmmoTotal - load);
            player.Reload.ForceStop();
        }
    }
}
