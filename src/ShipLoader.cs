/*
 * Defers loading a ship file. LoadShip attaches a loader to the persistent object. OnLoadShip then
 * waits until the stored frame and passes the path to whichever of GameLogic or BuilderUI exists,
 * then removes itself.
 */
using UnityEngine;
[AddComponentMenu("Misc/Ship Loader")]
public class ShipLoader : OrderedBehavior
{
    public string Filepath;
    [System.NonSerialized]
    public int DontLoadUntilFrame;
	
    public void OnLoadShip()
    {
        if (Time.frameCount < DontLoadUntilFrame)
            return;
        if (GameLogic.Current != null)
            GameLogic.Current.LoadShip(Filepath);
        if (BuilderUI.Current != null)
            BuilderUI.Current.LoadShip(Filepath);
        Destroy(this);
    }
	
    public static void LoadShip(string filepath)
    {
        ShipLoader loader = PersistantObject.Instance.gameObject.AddComponent<ShipLoader>();
        loader.Filepath = filepath;
        // Plus one means the load cannot happen before the next frame.
        loader.DontLoadUntilFrame = Time.frameCount + 1;
    }
}
