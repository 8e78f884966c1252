/*
 * Shows a networked avatar for one Photon player and keeps its health, death and respawn in step
 * across clients. On the owner's client, Start hooks the local player's health, heal, death and
 * respawn events. HP lives in the owner's Photon custom property, and changes to it become local
 * health deltas. Death and respawn run locally first, then reach the other clients through RPCs.
 * Each frame the owner's copy takes on the local player's pose and movement input.
 */
using System;
using System.Collections;
using UltimateSurvival;
using UnityEngine;
using static PunTeams;


namespace Digger.Game
{
    public class PlayerNetworkAvatar : Photon.PunBehaviour
    {
        private PlayerEventHandler m_LocalPlayer;
        private Animator m_Animator;
        private Collider m_Collider;
        private DamageNetworkAvatar m_DamageHandler;
        private VisibilityNetworkAvatar m_VisibilityCheker;
        private Transform m_InfoTargetUI;
        Transform m_AutoAimTarget;
        /// <summary>
        /// Set only by the death and respawn RPCs, which run on other clients' copies, so the
        /// owner's copy keeps its initial value.
        /// </summary>
        bool m_IsDeath;
        Team m_Team;

        PhotonPlayer m_PhotonPlayer;
        /// <summary>
        /// Small downward shift added to the local player's position when placing the owner's copy.
        /// </summary>
        static Vector3 offset = new Vector3(0, -0.038f, 0);

        public Transform InfoTargetUI
        {
            get { return m_InfoTargetUI; }
        }

        public Transform AutoAimTarget {
            get { return m_AutoAimTarget; }
        }
        public bool IsDeath
        {
            get { return m_IsDeath; }
        }

        public VisibilityNetworkAvatar VisibilityCheker
        {
            get { return m_VisibilityCheker; }
        }

        public Team Team
        {
            get { return m_PhotonPlayer.GetTeam(); }
        }

        public DamageNetworkAvatar DamageHandler
        {
            get { return m_DamageHandler; }
        }
        void Start()
        {
            m_InfoTargetUI = transform.Find("InfoPosition");
            m_AutoAimTarget = transform.Find("AimPosition");
            m_Collider = GetComponent<Collider>();
            m_DamageHandler = GetComponent<DamageNetworkAvatar>();
            m_VisibilityCheker = GetComponent<VisibilityNetworkAvatar>();
            m_PhotonPlayer = photonView.owner;
            m_LocalPlayer = GameController.LocalPlayer;
            m_Animator = GetComponent<Animator>();

            // Only the owner writes the HP property and subscribes to local player events; remote
            // copies just announce the spawn.
            if (photonView.isMine)
            {
                photonView.owner.SetHP(100);

                m_LocalPlayer.Death.AddListener(OnDeath);
                m_LocalPlayer.Respawn.AddListener(On_Respawn);                
                m_LocalPlayer.ChangeHealth.AddListener(OnChangeHealth);
                m_LocalPlayer.Heal.AddListener(OnHealPlayer);
                m_LocalPlayer.Heal.SetTryer(OnTryHealPlayer);
                // This copy follows the local player's position, so as a trigger it raises trigger
                // events without pushing against the player.
                m_Collider.isTrigger = true;
            }
            else
            {
                GameController.GameModeEvents.SpawnPlayer.Send(this);
            }

            m_Team = m_PhotonPlayer.GetTeam();
            m_PhotonPlayer.TagObject = this;
        }

        /// <summary>
        /// Allows a heal only while the local player's HP is below 100.
        /// </summary>
        private bool OnTryHealPlayer()
        {
            if(PhotonNetwork.player.GetHP()<100)
                return true;
            return false;
        }

        private void OnHealPlayer()
        {
            StartCoroutine(HealCourutin());
        }

        /// <summary>
        /// Adds 5 HP six times, 0.25 s apart, for up to 30 HP over 1.25 s; SetHP clamps each result
        /// to 0..100.
        /// </summary>
        IEnumerator HealCourutin()
        {
            PhotonNetwork.player.ChangeHP(5);
            yield return new WaitForSeconds(0.25f);
            PhotonNetwork.player.ChangeHP(5);
            yield return new WaitForSeconds(0.25f);
            PhotonNetwork.player.ChangeHP(5);
            yield return new WaitForSeconds(0.25f);
            PhotonNetwork.player.ChangeHP(5);
            yield return new WaitForSeconds(0.25f);
            PhotonNetwork.player.ChangeHP(5);
            yield return new WaitForSeconds(0.25f);
            PhotonNetwork.player.ChangeHP(5);
        }


        void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            if (photonView.isMine)
            {
                PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
                ExitGames.Client.Photon.Hashtable changedProps = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
                // Turns the owner's new HP property into a delta against local health and passes
                // it through ChangeHealth.Try; for example, a property of 70 against a local 100
                // gives -30.
                if (player.Equals(photonView.owner) && changedProps.ContainsKey(PunPlayerHealth.PlayerHealthProp))
                    m_LocalPlayer.ChangeHealth.Try(new HealthEventData(player.GetHP() - m_LocalPlayer.Health.Get()));
            }
        }
        void OnChangeHealth(HealthEventData healthEventData)
        {
            // Only gains are relayed to other clients; losses are not sent from here.
            if (healthEventData.Delta > 0)
            {
                photonView.RPC(nameof(SynhChangeHealth), PhotonTargets.Others, healthEventData.Delta);
            }
        }

        [PunRPC]
        public void SynhChangeHealth(float delta, PhotonMessageInfo info)
        {
            GameController.GameModeEvents.ChangeHealthPlayer.Send(new DamageEventData(photonView.owner, null, delta));
        }        

        public void On_Respawn()
        {            
            photonView.owner.SetHP(100);
            m_Animator.SetBool("Death", false);

            // Sent to others only, so the owner's copy doesn't run SynhRespawn, and its collider,
            // transform sync and death flag are left as they are.
            photonView.RPC(nameof(SynhRespawn), PhotonTargets.Others);
        }

        [PunRPC]
        public void SynhRespawn()
        {
            GetComponent<PhotonTransformView>().enabled = true;
            m_Collider.enabled = true;
            m_IsDeath = false;
            GameController.GameModeEvents.RespawnPlayer.Send(this);
        }
        void OnDeath()
        {                        
            m_Animator.SetBool("Death", true);
            photonView.RPC(nameof(SynhDeath), PhotonTargets.Others);
            // Raised here for the owner and again inside SynhDeath on each other client.
            GameController.GameModeEvents.DeathPlayer.Send(this);
        }

        [PunRPC]
        public void SynhDeath()
        {
            // Stops position sync and turns off the collider until SynhRespawn restores both.
            GetComponent<PhotonTransformView>().enabled = false;
            m_Collider.enabled = false;
            m_IsDeath = true;
            RegisterKill();
            GameController.GameModeEvents.DeathPlayer.Send(this);
        }

        void RegisterKill()
        {
            // Runs on every client but the victim's; only the client whose player dealt the last
            // damage reports the kill.
            if (m_DamageHandler.LastDamager != null && PhotonNetwork.player.Equals(m_DamageHandler.LastDamager))
            {
                MonoSingleton<PlayFabWrapper>.Instance.CS_RegisterKill();
            }
        }

        /// <summary>
        /// Runs after the frame's Update calls; only the owner's copy snaps to the local player's
        /// pose and feeds forward and sideways input to the animator.
        /// </summary>
        void LateUpdate()
        {
            if (photonView.isMine)
            {
                m_Animator.SetFloat("RunF", m_LocalPlayer.MovementInput.Get().y);
                m_Animator.SetFloat("RunS", m_LocalPlayer.MovementInput.Get().x);
                transform.position = m_LocalPlayer.transform.position + offset;
                transform.rotation = m_LocalPlayer.transform.rotation;

            }
        }
    }
}
