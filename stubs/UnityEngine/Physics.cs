// Engine stand-in (plain, not Unity): a little physics over axis-aligned box colliders, the camera and renderers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 size = new Vector3(1, 1, 1);
        /// <summary>
        /// Bounds ignore rotation and scale: each collider is an axis-aligned box of this size
        /// centred on the transform, whereas a Unity box collider turns and scales with its
        /// transform.
        /// </summary>
        internal Vector3 Min { get { return transform.position - size * 0.5f; } }
        internal Vector3 Max { get { return transform.position + size * 0.5f; } }
    }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component
    {
        /// <summary>Forces are recorded; nothing moves.</summary>
        public Vector3 force, torque;
        public void AddForce(Vector3 f) { force = force + f; }
        public void AddRelativeTorque(float x, float y, float z) { torque = torque + new Vector3(x, y, z); }
    }

    public class Collision
    {
        public Collision(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; private set; }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction q)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
                && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            var dir = ray.direction.normalized;
            foreach (var c in Colliders(layerMask, queryTriggerInteraction))
            {
                float near = 0, far = maxDistance;
                var min = c.Min; var max = c.Max;
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { dir.x, dir.y, dir.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(d[i]) < 1e-6f) { if (o[i] < lo[i] || o[i] > hi[i]) far = -1; continue; }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                // A ray that starts inside a box gets near 0 and hits it at distance 0, whereas
                // Unity's Raycast does not report colliders the ray starts inside.
                if (near <= far && near < hitInfo.distance)
                    hitInfo = new RaycastHit { collider = c, distance = near, point = ray.origin + dir * near };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Colliders(layerMask, queryTriggerInteraction).Where(c => (Closest(c, position) - position).magnitude <= radius).ToArray();
        }

        static Vector3 Closest(Collider c, Vector3 p)
        {
            var min = c.Min; var max = c.Max;
            return new Vector3(Math.Max(min.x, Math.Min(p.x, max.x)), Math.Max(min.y, Math.Min(p.y, max.y)), Math.Max(min.z, Math.Min(p.z, max.z)));
        }

        /// <summary>Sends OnCollisionEnter when a rigidbody's collider comes to touch another solid collider.</summary>
        internal static void Step()
        {
            // Only OnCollisionEnter is sent; unlike Unity, no OnCollisionStay or OnCollisionExit
            // follow.
            var solid = Colliders(-1, QueryTriggerInteraction.Ignore).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in solid.Where(c => c.GetComponent<Rigidbody>() != null))
                foreach (var b in solid.Where(b => b.gameObject != a.gameObject))
                {
                    var aMin = a.Min; var aMax = a.Max; var bMin = b.Min; var bMax = b.Max;
                    if (aMin.x > bMax.x || bMin.x > aMax.x || aMin.y > bMax.y || bMin.y > aMax.y || aMin.z > bMax.z || bMin.z > aMax.z) continue;
                    now.Add((a, b));
                    if (!s_Contacts.Contains((a, b)))
                    {
                        a.gameObject.SendMessage("OnCollisionEnter", new Collision(b.gameObject));
                        b.gameObject.SendMessage("OnCollisionEnter", new Collision(a.gameObject));
                    }
                }
            s_Contacts = now;
        }
    }

    public class Renderer : Component
    {
        /// <summary>Seen when it lies in front of the main camera, within its field of view.</summary>
        public bool isVisible
        {
            get
            {
                var cam = Camera.main;
                if (cam == null || !gameObject.activeInHierarchy) return false;
                var to = (transform.position - cam.transform.position).normalized;
                return Vector3.Dot(to, cam.transform.forward) >= Math.Cos(cam.fieldOfView * Math.PI / 360);
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main { get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); } }

        public Ray ViewportPointToRay(Vector3 pos)
        {
            float h = (float)Math.Tan(fieldOfView * Math.PI / 360);
            // The aspect ratio is fixed at 16:9, where Unity uses the camera's own aspect.
            var local = new Vector3((pos.x - 0.5f) * 2 * h * 16 / 9f, (pos.y - 0.5f) * 2 * h, 1);
            return new Ray(transform.position, (transform.rotation * local).normalized);
        }
    }
}
