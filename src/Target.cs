/*
 * Aiming data for turrets, wrapping a component and an optional rigidbody. IsAlive tests the
 * component against null. GetCorrectedPos leads the target by its velocity relative to the turret
 * times the bullet's flight time, and caches the answer until Reset.
 */
using UnityEngine;
public class Target : MonoBehaviour
{
    public WeaponTurret.TargetInfo GetTargetInfo()
    {
        return new Info(this, rigidbody);
    }

    public class Info : WeaponTurret.TargetInfo
    {
        private readonly Component _target;
        private readonly Rigidbody _body;
        private Vector3? _correctedPos;

        public Info(Component target, Rigidbody body)
        {
            _target = target;
            _body = body;
        }

        public override bool IsAlive
        {
            get { return _target != null; }
        }

        public override Vector3 Position
        {
            get { return _target.transform.position; }
        }

        // Where the target will be when a bullet from the turret reaches it.
        public override Vector3 GetCorrectedPos(WeaponTurret turret)
        {
            // Without Reset, later calls keep returning the first prediction even after the target
            // moves.
            if (_correctedPos == null)
            {
                // A target with no rigidbody counts as still, leaving only the turret's own
                // velocity.
                Vector3 velocity = (_body != null ? _body.velocity : Vector3.zero) - turret.CurVelocity;
                // Distance 10.5, spawn distance 0.5 and bullet speed 20 give 0.5 s, so a relative
                // velocity of (2, 0, 0) adds a lead of (1, 0, 0).
                float flightTime = (Vector3.Distance(turret.transform.position, Position) - turret.BulletSpawnDist) / turret.InitialBulletVelocity;
                _correctedPos = Position + velocity * flightTime;
            }
            return _correctedPos.Value;
        }

        public override float GetSquareDistance(WeaponTurret turret)
        {
            // Squared distance is enough to compare targets without a square root.
            return (Position - turret.transform.position).sqrMagnitude;
        }

        public override void Reset()
        {
            _correctedPos = null;
        }
    }
}
