using UnityEngine;
public class GameLogic : MonoBehaviour
{
    public static GameLogic Current;

    public ShipPart[] PartPrefabs;
    public bool AutoFire;
    [System.NonSerialized]
    public Ship PlayerShip;
    [System.NonSerialized]
    public bool EnableTraffic;
    [System.NonSerialized]
    public int ShotsFired;
    [System.NonSerialized]
    public float StartTime;

    public void OnEnable()
    {
        Current = this;
    }

    public void OnDestroy()
    {
        if (Current == this)
            Current = null;
    }

    // The player's ship is on layer 9, which turrets check their line of fire against, and not on their target layers 12 and 20.
    public void LoadShip(string filepath)
    {
        if (PlayerShip != null)
            Destroy(PlayerShip.gameObject);
        PlayerShip = Ship.Load(filepath, PartPrefabs, 9);
    }
}
