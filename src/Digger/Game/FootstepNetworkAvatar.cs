/*
 * Plays footstep sounds for remote avatars only. FixedUpdate measures how far the avatar moved
 * since the previous physics step. A repeating timer then plays a surface sound whenever that
 * movement is large enough. The surface is found with a short ray cast downward into the shared
 * surface database.
 */
using UltimateSurvival;
using UnityEngine;

namespace Digger.Game
{
    public class FootstepNetworkAvatar : Photon.PunBehaviour
    {
        [SerializeField] private LayerMask m_FootMask;
        private Vector3 m_Velocity = Vector3.zero;
        private Vector3 m_LastPosition = Vector3.zero;

        private void Start ()
        {
            if (!photonView.isMine)
            {
                m_LastPosition = gameObject.transform.position;
                // The first step check runs after 0.25 s, then every 0.4 s.
                InvokeRepeating("FootStep", 0.25f, 0.4f);
            }
        }

        void FixedUpdate()
        {
            if (!photonView.isMine)
            {
                // This is displacement per physics step, not per second.
                m_Velocity = gameObject.transform.position - m_LastPosition;
                m_LastPosition = gameObject.transform.position;
            }
        }

        void FootStep()
        {
            // The threshold is 0.03 units per fixed step. With a 0.02 s step, that is 1.5 units
            // per second.
            if (m_Velocity.magnitude > 0.09 / 3)
            {
                PlayFootstep();
            }
        }

        void PlayFootstep()
        {
            SurfaceData surf = GetDataFromBelow();

            if (surf == null)
            {
                return;
            }

            // Mh, handling this will become difficult with modifiers (networking sync)
            surf.PlaySound(ItemSelectionMethod.RandomlyButExcludeLast, SoundType.Footstep, 1, gameObject.transform.position);
        }

        SurfaceData GetDataFromBelow()
        {
            if (!GameController.SurfaceDatabase)
            {
                Debug.LogWarning("No surface database found! can't play any footsteps...", this);
                return null;
            }

            // The ray starts 0.1 units above the avatar's origin so it does not begin inside the
            // floor. It reaches 1 unit down, limited to m_FootMask.
            Ray ray = new Ray(transform.position + Vector3.up * 0.1f, Vector3.down);

            SurfaceData data = GameController.SurfaceDatabase.GetSurfaceData(ray, 1, m_FootMask);
            return data;
        }
    }
}
