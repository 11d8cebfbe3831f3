/*
 * Holds the builder level's part prefabs and the single ship being edited. Current points here
 * from enable until destroy, and is cleared only if it still points here. LoadShip destroys the
 * old ship before loading the new one on layer 0.
 */
using UnityEngine;
public class BuilderUI : MonoBehaviour
{
    public static BuilderUI Current;

    public ShipPart[] PartPrefabs;
    [System.NonSerialized]
    public Ship Ship;

    public void OnEnable()
    {
        Current = this;
    }

    public void OnDestroy()
    {
        if (Current == this)
            Current = null;
    }

    public void LoadShip(string filepath)
    {
        if (Ship != null)
            Destroy(Ship.gameObject);
        Ship = Ship.Load(filepath, PartPrefabs, 0);
    }
}
