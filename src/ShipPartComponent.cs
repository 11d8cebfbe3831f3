/*
 * A base for behaviours on a part's object. It looks up the ShipPart, and through it the Ship and
 * operability, on every access. Rendering calls DrawSelectionOverlay, which does nothing unless
 * overridden.
 */
using UnityEngine;
public class ShipPartComponent : OrderedBehavior
{
    public ShipPart Part
    {
        get { return GetComponent<ShipPart>(); }
    }

    public Ship Ship
    {
        get { return Part.Ship; }
    }

    public bool CanOperate
    {
        get { return Part.CanOperate; }
    }

    public virtual void OnDisable()
    {
    }

    public virtual void DrawSelectionOverlay()
    {
    }

    public void OnRenderObject()
    {
        DrawSelectionOverlay();
    }
}
