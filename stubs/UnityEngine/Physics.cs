// Stand-in for Unity's rigidbodies, colliders and physics queries, in the x-y plane.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1;
        public Vector3 inertiaTensor = new Vector3(1, 1, 1);
        private Vector3 _force, _torque;

        public Vector3 worldCenterOfMass => transform.position + transform.rotation * centerOfMass;

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            Vector3 r = worldPoint - worldCenterOfMass;
            return velocity + new Vector3(-angularVelocity.z * r.y, angularVelocity.z * r.x, 0);
        }

        public void AddRelativeForce(Vector3 force) => _force += transform.rotation * force;
        public void AddRelativeTorque(Vector3 torque) => _torque += torque;

        /// <summary>
        /// No gravity or drag is applied here, only the forces and torques added since the last
        /// step. Unity applies gravity by default.
        /// </summary>
        internal void Move(float dt)
        {
            velocity += _force * (dt / mass);
            angularVelocity.z += _torque.z * dt / inertiaTensor.z;
            Vector3 center = worldCenterOfMass;
            Quaternion turn = Quaternion.Euler(0, 0, angularVelocity.z * dt * Mathf.Rad2Deg);
            transform.rotation = turn * transform.rotation;
            transform.position = center + turn * (transform.position - center) + velocity * dt;
            _force = _torque = Vector3.zero;
        }
    }

    public abstract class Collider : Component
    {
        internal abstract float Distance(Vector3 point);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size;

        internal override float Distance(Vector3 point)
        {
            Vector3 p = transform.InverseTransformPoint(point) - center;
            return new Vector2(Mathf.Max(0, Mathf.Abs(p.x) - size.x / 2), Mathf.Max(0, Mathf.Abs(p.y) - size.y / 2)).magnitude;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override float Distance(Vector3 point) => Mathf.Max(0, ((Vector2)(transform.InverseTransformPoint(point) - center)).magnitude - radius);
    }

    public static class Physics
    {
        private static IEnumerable<Collider> Colliders(int layerMask) =>
            PlayerLoop.Live().OfType<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => c.Distance(position) <= radius).ToArray();

        private const float Touching = 0.001f;

        /// <summary>
        /// Each collider is sampled at most 100 times along the line, so a long line can report no
        /// hit where Unity's exact test would find one.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            Vector2 line = end - start;
            foreach (Collider collider in Colliders(layerMask).Where(c => c.Distance(start) >= Touching))
            {
                float along = 0;
                for (int i = 0; i < 100 && along <= line.magnitude; i++)
                {
                    float distance = collider.Distance(start + (Vector3)(along / line.magnitude * line));
                    if (distance < Touching)
                        return true;
                    along += distance;
                }
            }
            return false;
        }
    }
}
