/*
 * Simulator debug controls. R spawns an asteroid at the cursor, and Delete destroys the
 * player-ship part under the cursor. The GUI shows people counts, a traffic toggle and a
 * shots-per-second rate.
 */
using UnityEngine;
public class SimulatorUI : OrderedBehavior
{
    public Asteroid AsteroidPrefab;
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = AsteroidPrefab.transform.position.z;
            Instantiate(AsteroidPrefab, pos, Quaternion.identity);
        }
        if (Input.GetKeyDown(KeyCode.Delete))
        {
            PartManager pm = GameLogic.Current.PlayerShip.Parts;
            ColRow colRow = GameLogic.Current.PlayerShip.ColRowAtScreenPoint(Input.mousePosition);
            ShipPart part = pm.GetPartAt(colRow);
            if (part != null)
                part.OnDamage(part.HitPoints);
		}
    }
    public void OnGUI()
    {
        if (GUILayout.Button("Return to Builder"))
        {
            // The loader is queued before the level load and holds the ship's path until at least
            // the next frame.
            ShipLoader.LoadShip(GameLogic.Current.PlayerShip.Filepath);
            Application.LoadLevel("builder");
        }
        GUILayout.Label("Living People: " + Person.AllPeople.Count);
        GUILayout.Label("Dead People: " + DeadPerson.AllDeadPeople.Count);
        bool enableTraffic = GUILayout.Toggle(GameLogic.Current.EnableTraffic, "Enable Traffic");
        // Changing the toggle resets the shot count and start time, so the rate is measured from
        // that change.
        if (enableTraffic != GameLogic.Current.EnableTraffic)
        {
            GameLogic.Current.EnableTraffic = enableTraffic;
            GameLogic.Current.ShotsFired = 0;
            GameLogic.Current.StartTime = Time.time;
        }
        float totalTime = Time.time - GameLogic.Current.StartTime;
        float shotsPerSecond = GameLogic.Current.ShotsFired / totalTime;
        GUILayout.Label("Shots Per Second: " + shotsPerSecond);
    }
}
