/*
 * Turns a wanted velocity into an acceleration (SRV), then into a force (SRA), then into throttles
 * (SRF), with each layer reporting back what the thrusters can actually reach. The reached total
 * is stored, and every physics step applies its x and y as ship-relative force and its z as
 * torque.
 */
using UnityEngine;
public class ThrusterController : ShipPartComponent
{
    // Each thruster's ship-relative force (x, y) and torque (z) at full throttle.
    public Vector3[] Thrusters = new Vector3[0];

    private Vector3 _force;

    // Finds throttles between 0 and 1 whose sum of forces comes nearest the force, by projected Gauss-Seidel.
    public Vector3 SetDesiredSRF(Vector3 force, int iterations = 5)
    {
        float[] throttles = new float[Thrusters.Length];
        Vector3 total = Vector3.zero;
        for (int pass = 0; pass < iterations; pass++)
        {
            for (int i = 0; i < Thrusters.Length; i++)
            {
                Vector3 thruster = Thrusters[i];
                // Moves this throttle by the leftover force projected onto the thruster, then
                // clamps it to 0..1. Thrusters (5, 0, 0) and (-5, 0, 0) asked for (8, 0, 0): the
                // first gets 1.6, clamped to 1, leaving (3, 0, 0); the second gets -0.6, clamped
                // to 0. The total is therefore (5, 0, 0).
                float throttle = Mathf.Clamp01(throttles[i] + Vector3.Dot(thruster, force - total) / Vector3.Dot(thruster, thruster));
                total += thruster * (throttle - throttles[i]);
                throttles[i] = throttle;
            }
        }
        // Stays in effect until the next Set call, and FixedUpdate applies it every step.
        _force = total;
        return total;
    }

    public Vector3 SetDesiredSRA(Vector3 acceleration, int iterations = 5)
    {
        Rigidbody body = Ship.rigidbody;
        // Mass scales x and y, and inertiaTensor.z turns angular acceleration into torque. The
        // division afterwards returns the acceleration actually reached.
        Vector3 force = SetDesiredSRF(new Vector3(acceleration.x * body.mass, acceleration.y * body.mass, acceleration.z * body.inertiaTensor.z), iterations);
        return new Vector3(force.x / body.mass, force.y / body.mass, force.z / body.inertiaTensor.z);
    }

    public Vector3 SetDesiredSRV(Vector3 velocity, int iterations)
    {
        Rigidbody body = Ship.rigidbody;
        // Velocity is rotated into ship space and z is replaced by spin, matching the (x, y,
        // torque) layout.
        Vector3 current = Quaternion.Inverse(Ship.transform.rotation) * body.velocity;
        current.z = body.angularVelocity.z;
        // Asks to close the gap in one step: 1 unit/s more along x with a step of 0.02 needs 50.
        return SetDesiredSRA((velocity - current) / Time.deltaTime, iterations);
    }

    public void FixedUpdate()
    {
        Ship.rigidbody.AddRelativeForce(new Vector3(_force.x, _force.y, 0));
        Ship.rigidbody.AddRelativeTorque(new Vector3(0, 0, _force.z));
    }
}
