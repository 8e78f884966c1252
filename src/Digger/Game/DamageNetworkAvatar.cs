/*
 * Turns local hits into a networked damage report and keeps track of who last damaged this avatar.
 * ReceiveDamage decides whether the hit counts. If it does, it sends an RPC to every client and
 * changes the owner's HP. SynhReceiveDamage runs on every client and raises the shared
 * ChangeHealthPlayer event. On the owner's machine it also passes a hit location and direction to
 * the local player.
 */
using UltimateSurvival;
using UnityEngine;

namespace Digger.Game
{
    public class DamageNetworkAvatar : Photon.PunBehaviour, IDamageable
    {
        #region Public Interface

        public PhotonPlayer LastDamager {
            get {
                return m_LastDamager;
            }
        }

        #endregion

        #region Variables

        PunTeams.Team           m_Team;
        PlayerEventHandler      m_LocalPlayer;
        PhotonPlayer            m_LastDamager;

        #endregion

        #region Implementation

        /// <summary>
        /// Caches the local player, which SynhReceiveDamage needs when it runs on the owner's
        /// client.
        /// </summary>
        private void Start ()
        {
            m_Team = photonView.owner.GetTeam();
            m_LocalPlayer = GameController.LocalPlayer;
        }

        public void ReceiveDamage (HealthEventData damageData)
        {            
            bool isMe = photonView.isMine;
            // A hit counts when this client owns the avatar or the avatar's owner is on a
            // different team. Hits on a teammate's avatar go nowhere.
            bool isEnemy = photonView.owner.GetTeam() != PhotonNetwork.player.GetTeam();

            // Events (enemy hit, to let us know that ssome has been attacked, target ranged)
            if (isMe || isEnemy)
            {
                photonView.RPC("SynhReceiveDamage", PhotonTargets.All, damageData.Delta, damageData.HitDirection, damageData.HitPoint);
                photonView.owner.ChangeHP((int)damageData.Delta);
            }
        }

        [PunRPC]
        public void SynhReceiveDamage(float delta, Vector3 dir, Vector3 point,  PhotonMessageInfo info)
        {
            // OnDeathPlayer reads this recorded sender later to award the kill.
            m_LastDamager = info.sender;
            GameController.GameModeEvents.ChangeHealthPlayer.Send(new DamageEventData(photonView.owner, m_LastDamager, delta));

            if (photonView.isMine)
            {
                // The sender's TagObject must hold a PlayerNetworkAvatar, or this cast fails. The
                // hit point is swapped for the attacker's position and passed with a zero first
                // argument.
                PlayerNetworkAvatar player = (PlayerNetworkAvatar)info.sender.TagObject;
                point = player.gameObject.transform.position;
                m_LocalPlayer.ChangeHealth.Try(new HealthEventData(0, hitPoint: point, hitDirection: dir));
            }
        }

        #endregion
    }

}
