/*
 * Holds a part's hit points, ammo and cell, and finds its ship through its parent each time. When
 * damage takes hit points to zero or below, the part leaves the PartManager and is destroyed: 10
 * HP hit by 4 three times ends at -2 and is removed on the third hit.
 */
using UnityEngine;
public class ShipPart : MonoBehaviour
{
    public int HitPoints = 10;
    public int CurAmmo;

    [System.NonSerialized]
    public ColRow ColRow;

    public Ship Ship
    {
        // The part must be parented under a ship object, or this throws.
        get { return transform.parent.GetComponent<Ship>(); }
    }

    public bool CanOperate
    {
        get { return HitPoints > 0; }
    }

    public void OnDamage(int amount)
    {
        HitPoints -= amount;
        if (HitPoints <= 0)
        {
            Ship.Parts.Remove(ColRow);
            Destroy(gameObject);
        }
    }

    public void AddMoveShadow()
    {
        MovementInput movementInput = Ship.MovementInput;
        Transform shadow = new GameObject(name + " Move Shadow").transform;
        shadow.parent = movementInput.MoveTo;
        // Places the shadow under the MoveTo marker at the part's offset from the movement input's
        // part, so the shadows copy the ship's layout around it.
        shadow.localPosition = transform.localPosition - movementInput.transform.localPosition;
    }

    public WeaponTurret.TargetInfo GetTargetInfo()
    {
        // Uses the whole ship's rigidbody, so aiming leads a part by its ship's velocity.
        return new Target.Info(this, Ship.rigidbody);
    }
}
