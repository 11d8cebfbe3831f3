/*
 * Each physics step resets velocity and spin to the stored constants, overriding what collisions
 * did, and adds that step's distance. For example, speed 20 at 0.02 s per step flies 0.4 per step
 * and reaches range 10 after 25 steps, when it is destroyed.
 */
using UnityEngine;
public class Bullet : MonoBehaviour
{
    public float Range = 10;
    [System.NonSerialized]
    public Ship SourceShip;
    [System.NonSerialized]
    public Vector3 ConstantVelocity;
    [System.NonSerialized]
    public float ConstantSpin;

    private float _distanceFlown;

    public void FixedUpdate()
    {
        rigidbody.velocity = ConstantVelocity;
        rigidbody.angularVelocity = new Vector3(0, 0, ConstantSpin);
        _distanceFlown += ConstantVelocity.magnitude * Time.deltaTime;
        if (_distanceFlown >= Range)
            Destroy(gameObject);
    }
}
