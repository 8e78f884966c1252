/*
 * Networked grenade. The owner gives it spin and throws it along the main camera's view, while
 * remote copies lose their Rigidbody. On every client it explodes after a timer or on hitting a
 * player avatar, showing the effect and sound. Only the owner's copy applies distance-based damage
 * to enemy avatars inside the blast radius.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Photon;
using UltimateSurvival;

namespace Digger.Game
{
    public class GrenadeScript : Photon.PunBehaviour
    {
        [Header("Timer")]
        public float m_GrenadeTimer = 2.5f;
        [Header("Explosion Options")]
        public float    m_Radius    = 5;

        [Header("Explosion Prefabs")]
        public Transform m_ExplosionPrefab;
        [Header("Throw Force")]
        public float     m_ThrowForce = 800f;
        [SerializeField] private RayImpact m_Damage;
        [Header("Audio")]
        [SerializeField]private SoundPlayer m_ExplosionSound;
        [SerializeField]private SoundPlayer m_ImpactSound;
        private bool m_Exploded;


        private const string DAMAGE_TAG = "PlayerAvatar";


        void Awake () {
            if (photonView.isMine)
            {
                GetComponent<Rigidbody>().AddRelativeTorque(UnityEngine.Random.Range(500, 1500), UnityEngine.Random.Range(0, 0), UnityEngine.Random.Range(0, 0) * Time.deltaTime * 5000);
            }
        }

        void Start()
        {
            if (photonView.isMine) {
                // Only the owner simulates the throw. Remote copies have no Rigidbody.
                GetComponent<Rigidbody>().AddForce(Camera.main.transform.forward * m_ThrowForce);
            }
            else {
                Destroy(GetComponent<Rigidbody>());
            }
            StartCoroutine(ExplosionTimer());
        }

        void OnCollisionEnter(Collision collision) {
            // Hitting an object tagged PlayerAvatar detonates the grenade before its timer runs
            // out.
            if(collision.gameObject.tag == GrenadeScript.DAMAGE_TAG) {
                this.Explode();
                StopCoroutine("ExplosionTimer");
            }
        }

        IEnumerator ExplosionTimer()
        {
            yield return new WaitForSeconds(m_GrenadeTimer);
            Explode();
        }

        private void Explode()
        {
            // The flag stops a second Explode call from spawning another effect or dealing damage
            // again.
            if (m_Exploded) {
                return;
            }
            m_Exploded = true;

            Instantiate(m_ExplosionPrefab, gameObject.transform.position, Quaternion.identity);

            this.m_ExplosionSound.PlayAtPosition(ItemSelectionMethod.RandomlyButExcludeLast, gameObject.transform.position, GameController.GameSettings.Volume.Get());

            
            // Damage is applied only on the owner's client, so each hit is reported once.
            if (photonView.isMine) {
                PunTeams.Team myTeam = PhotonNetwork.player.GetTeam();

                Vector3 explosionPos = transform.position;
                // Looks only on the layer named like the tag and includes trigger colliders.
                Collider[] colliders = Physics.OverlapSphere(explosionPos, m_Radius, 1 << LayerMask.NameToLayer(DAMAGE_TAG),  QueryTriggerInteraction.Collide);
                foreach(Collider col in colliders) {
                    if(col.GetComponent<Collider>().tag==DAMAGE_TAG) {
                        PlayerNetworkAvatar player = col.GetComponent<PlayerNetworkAvatar>();
                        // Avatars on the thrower's team are skipped. The damage is passed as a
                        // negative delta, scaled by distance from the blast.
                        if(player.Team!=myTeam)
                        {
                            player.DamageHandler.ReceiveDamage(new HealthEventData(-m_Damage.GetDamageAtDistance((col.transform.position - explosionPos).magnitude, m_Radius),null, col.transform.position));
                        }
                    }
                }
            }


            Destroy(gameObject);
        }
    }
}
