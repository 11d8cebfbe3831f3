/*
 * Keeps a reticle over the ship's current target. StartShipInput must run first, since it creates
 * the hidden reticle. UpdateShipInput then clears the target when the part cannot operate, and
 * otherwise moves the reticle onto the target at the reticle's own depth.
 */
using UnityEngine;
[AddComponentMenu("Ship/Target Manager")]
public class TargetManager : ShipPartComponent
{
    public Transform ReticlePrefab;
	
    [System.NonSerialized]
    public Target Target;
	
    private Transform _reticle;
    public void OnEnable()
    {	
        // Only the first enabled TargetManager claims the ship's slot.
        if (Ship.TargetManager == null)
            Ship.TargetManager = this;
    }

    public override void OnDisable()
    {
		base.OnDisable();
        if (Ship.TargetManager == this)
            Ship.TargetManager = null;
    }

    public void StartShipInput()
    {	
        _reticle = (Transform)Instantiate(ReticlePrefab);
        _reticle.gameObject.active = false;
    }

    public void UpdateShipInput()
    {
        // An inoperable part drops its target, which also hides the reticle below.
        if (!CanOperate)
            Target = null;
        if (Target != null)
        {
            _reticle.gameObject.active = true;
            Vector3 position = Target.transform.position;
            position.z = _reticle.position.z;
            _reticle.position = position;
        }
        else
        {
            _reticle.gameObject.active = false;
        }
    }
}
