// Survival kit replacement (small, not the kit): surfaces and sounds, damage by distance, inventory
// state and the camera fade. A sound played is printed, as the audio device's stand-in.
using System;
using System.Collections;
using UnityEngine;

namespace UltimateSurvival
{
    public enum ItemSelectionMethod { RandomlyButExcludeLast }

    public enum SoundType { Footstep }

    [Serializable]
    public class SoundPlayer
    {
        [SerializeField] AudioClip[] m_Sounds = new AudioClip[0];
        int m_Last = -1;

        public void PlayAtPosition(ItemSelectionMethod selectionMethod, Vector3 position, float volume = 1)
        {
            if (m_Sounds.Length == 0) return;
            int i = UnityEngine.Random.Range(0, m_Sounds.Length);
            if (m_Sounds.Length > 1 && i == m_Last) i = (i + 1) % m_Sounds.Length;
            m_Last = i;
            Debug.Log("Sound " + m_Sounds[i].name + " at " + position);
        }
    }

    /// <summary>The surface of a collider: it sits on the collider's object.</summary>
    public class SurfaceData : MonoBehaviour
    {
        [SerializeField] SoundPlayer m_FootstepSounds = new SoundPlayer();

        public void PlaySound(ItemSelectionMethod selectionMethod, SoundType soundType, float volumeFactor, Vector3 position)
        {
            if (soundType == SoundType.Footstep) m_FootstepSounds.PlayAtPosition(selectionMethod, position, volumeFactor);
        }
    }

    public class SurfaceDatabase : MonoBehaviour
    {
        /// <summary>The surface of the collider that the ray hits, if it has one.</summary>
        public SurfaceData GetSurfaceData(Ray ray, float maxDistance, LayerMask mask)
        {
            RaycastHit hit;
            return Physics.Raycast(ray, out hit, maxDistance, mask, QueryTriggerInteraction.Ignore) ? hit.collider.GetComponent<SurfaceData>() : null;
        }
    }

    [Serializable]
    public class RayImpact
    {
        [SerializeField] float m_MaxDamage = 100;
        /// <summary>Full damage at 0, none at maxDistance, linear between.</summary>
        public float GetDamageAtDistance(float distance, float maxDistance) { return m_MaxDamage * (1 - Mathf.Clamp01(distance / maxDistance)); }
    }

    public enum InventoryState { Normal, Craft }

    public class InventoryController : MonoSingleton<InventoryController>
    {
        public Value<InventoryState> State = new Value<InventoryState>(InventoryState.Normal);
        public Attempt<InventoryState> SetState = new Attempt<InventoryState>();
        void Awake() { SetState.AddListener(State.Set); }
    }

    public class RecipeSlot { }

    public class CameraFade : MonoBehaviour
    {
        public void Init() { }

        /// <summary>Calls onDone when the fade has run for the given seconds.</summary>
        public void StartFadeTo(Color color, float duration, Action onDone) { StartCoroutine(Fade(duration, onDone)); }

        IEnumerator Fade(float duration, Action onDone)
        {
            yield return new WaitForSeconds(duration);
            onDone();
        }
    }
}
