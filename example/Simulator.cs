/*
 * Start installs BuildLevel as the level builder and creates the persistent object once. It then
 * opens the builder level, loads the ship file and requests the simulator level. Command drives
 * everything after that, one text line at a time: it runs frames, sets mouse and key input, queues
 * GUI clicks and prints game state. Prefab objects are made inactive, so they serve only as
 * templates and are left out of the asteroid and bullet counts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

// Plays Unity's part for the game: builds the levels as their scenes would, feeds input and runs frames.
public static class Simulator
{
    public static void Start(string shipFile)
    {
        PlayerLoop.LevelBuilder = BuildLevel;
        // Creating it only while Instance is null keeps repeated Start calls to one persistent
        // object.
        if (PersistantObject.Instance == null)
        {
            new GameObject("Persistant Object").AddComponent<PersistantObject>();
            PlayerLoop.RunFrame();
        }
        // LoadLevel only records the name here, so a frame runs before ShipLoader.LoadShip. No
        // frame follows the simulator request within Start; the first "frames" command is what
        // runs next.
        Application.LoadLevel("builder");
        PlayerLoop.RunFrame();
        ShipLoader.LoadShip(shipFile);
        Application.LoadLevel("simulator");
    }

    public static void Command(string line, TextWriter output)
    {
        // Words are split on single spaces. A command missing its arguments throws
        // IndexOutOfRangeException.
        string[] words = line.Split(' ');
        switch (words[0])
        {
            case "frames":
                // A count of zero or less runs no frame.
                for (int i = int.Parse(words[1]); i > 0; i--)
                    PlayerLoop.RunFrame();
                break;
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                break;
            case "right":
                // Any word other than "down" releases the button.
                Input.HoldMouseButton(1, words[1] == "down");
                break;
            case "key":
                // The name must match a KeyCode member exactly, or Enum.Parse throws
                // ArgumentException.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "click":
                // Skips the six characters of "click ", so the rest, spaces included, is the GUI
                // text: "click Save Ship" clicks "Save Ship".
                GUILayout.Click(line.Substring(6));
                break;
            case "print":
                Print(output);
                break;
            default:
                output.WriteLine("unknown command: " + line);
                break;
        }
    }

    private static void Print(TextWriter output)
    {
        output.WriteLine("level " + Application.loadedLevelName + ", frame " + Time.frameCount);
        // Uses the game's player ship when GameLogic exists, otherwise the builder's. With neither
        // present, BuilderUI.Current is null and this line throws.
        Ship ship = GameLogic.Current != null ? GameLogic.Current.PlayerShip : BuilderUI.Current.Ship;
        if (ship != null)
        {
            output.WriteLine("ship at " + ship.transform.position + " angle " + ship.transform.eulerAngles.z.ToString("0.0") + " velocity " + ship.rigidbody.velocity);
            // Sorted by row then column because PartManager yields parts in dictionary order.
            foreach (ShipPart part in ship.Parts.OrderBy(p => p.ColRow.Row).ThenBy(p => p.ColRow.Column))
                output.WriteLine("  " + part.name + " " + part.ColRow + " hit points " + part.HitPoints + " ammo " + part.CurAmmo + " angle " + part.transform.localEulerAngles.z.ToString("0.0"));
            if (ship.MovementInput != null && ship.MovementInput.MoveTo != null)
                output.WriteLine("move to " + ship.MovementInput.MoveTo.position + " angle " + ship.MovementInput.MoveTo.eulerAngles.z.ToString("0.0"));
        }
        if (GameLogic.Current != null)
            output.WriteLine("shots fired " + GameLogic.Current.ShotsFired);
        output.WriteLine("gui: " + string.Join(" | ", GUILayout.Shown));
        output.WriteLine("asteroids " + Count<Asteroid>() + ", bullets " + Count<Bullet>());
    }

    private static int Count<T>() where T : Component
    {
        // Only active objects count, which leaves out the inactive Asteroid and Bullet prefabs.
        return PlayerLoop.Objects.Count(g => g.active && g.GetComponent<T>() != null);
    }

    private static GameObject Prefab(string name, int layer = 0)
    {
        GameObject prefab = new GameObject(name);
        prefab.layer = layer;
        prefab.active = false;
        return prefab;
    }

    public static void BuildLevel(string level)
    {
        // Every level gets a camera 10 units back from z = 0, the plane where ship parts are laid
        // out.
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        if (level == "builder")
        {
            // The builder level gets only the camera and the builder UI, with its own fresh part
            // prefabs.
            new GameObject("Builder UI").AddComponent<BuilderUI>().PartPrefabs = PartPrefabs();
            return;
        }
        new GameObject("Game Logic").AddComponent<GameLogic>().PartPrefabs = PartPrefabs();
        // Layer 12 is one of the turrets' target layers named in GameLogic.LoadShip's comment.
        GameObject asteroid = Prefab("Asteroid", 12);
        asteroid.AddComponent<Target>();
        asteroid.AddComponent<SphereCollider>().radius = 1;
        asteroid.AddComponent<Rigidbody>();
        new GameObject("Simulator UI").AddComponent<SimulatorUI>().AsteroidPrefab = asteroid.AddComponent<Asteroid>();
    }

    private static ShipPart[] PartPrefabs()
    {
        GameObject bridge = Prefab("Bridge");
        ShipPart bridgePart = bridge.AddComponent<ShipPart>();
        bridge.AddComponent<MovementInput>().MoveToPrefab = Prefab("Move To").transform;
        // Six thrusters, one per sense of each axis: 5 units of force along ship x, 5 along y, and
        // 3 units of torque about z. No ThrusterController is added directly, so GetComponent
        // relies on one already being on the bridge.
        bridge.GetComponent<ThrusterController>().Thrusters = new[]
        {
            new Vector3(5, 0, 0), new Vector3(-5, 0, 0), new Vector3(0, 5, 0), new Vector3(0, -5, 0), new Vector3(0, 0, 3), new Vector3(0, 0, -3)
        };
        bridge.AddComponent<TargetManager>().ReticlePrefab = Prefab("Reticle").transform;
        bridge.AddComponent<Person>();

        GameObject turret = Prefab("Turret");
        ShipPart turretPart = turret.AddComponent<ShipPart>();
        turretPart.CurAmmo = 20;
        WeaponTurret weapon = turret.AddComponent<WeaponTurret>();
        weapon.BulletSpawn = new GameObject("Bullet Spawn").transform;
        weapon.BulletSpawn.parent = turret.transform;
        // Half a unit along x puts the spawn at the edge of a one-unit cell, since Ship.Load
        // places parts one unit apart.
        weapon.BulletSpawn.localPosition = new Vector3(0.5f, 0, 0);
        weapon.TargetLine = new Material();
        GameObject bullet = Prefab("Bullet");
        bullet.AddComponent<Rigidbody>();
        weapon.BulletPrefab = bullet.AddComponent<Bullet>();

        GameObject hull = Prefab("Hull");
        // Ship files find parts by these object names: Bridge, Turret and Hull.
        return new[] { bridgePart, turretPart, hull.AddComponent<ShipPart>() };
    }
}
