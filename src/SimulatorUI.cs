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
            ShipPart parts = pm.GetPartAt(colRow);
            if (parts != null)
                parts.OnDamage(parts.HitPoints);
		}
    }
    public void OnGUI()
    {
        if (GUILayout.Button("Return to Builder"))
        {
            ShipLoader.LoadShip(GameLogic.Current.PlayerShip.Filepath);
            Application.LoadLevel("builder");
        }
        GUILayout.Label("Living People: " + Person.AllPeople.Count);
        GUILayout.Label("Dead People: " + DeadPerson.AllDeadPeople.Count);
        bool enabled = GUILayout.Toggle(GameLogic.Current.EnableTraffic, "Enable Traffic");
        if (enabled != GameLogic.Current.EnableTraffic)
        {
            GameLogic.Current.EnableTraffic = enabled;
            GameLogic.Current.ShotsFired = 0;
            GameLogic.Current.StartTime = Time.time;
        }
        float totalTime = Time.time - GameLogic.Current.StartTime;
        float shotsPerSecond = GameLogic.Current.ShotsFired / totalTime;
        GUILayout.Label("Shots Per Second: " + shotsPerSecond);
    }
}
