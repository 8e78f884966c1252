/*
 * Shows the local player's heal effect on the other clients: the owner listens for its own Heal
 * event and sends an RPC to the others.
 */
using UnityEngine;
using UltimateSurvival;

namespace Digger.Game
{
    public class EffectsNetworkAvatar : Photon.PunBehaviour
    {
        [SerializeField] private ParticleSystem m_HealEffect;

        private void Start ()
        {
            if (photonView.isMine)
            {
                GameController.LocalPlayer.Heal.AddListener(OnHealing);
            }
        }

        private void OnHealing ()
        {
            // The RPC goes to Others, so the owner's own client never plays the effect through
            // this path.
            photonView.RPC("SynhHealEffect", PhotonTargets.Others);
        }

        [PunRPC]
        void SynhHealEffect ()
        {
            // The effect object may start inactive, so it is switched on before Play.
            if (!m_HealEffect.gameObject.activeSelf)
            {
                m_HealEffect.gameObject.SetActive(true);
            }
            m_HealEffect.Play();
        }
    }
}
