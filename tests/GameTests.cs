using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static readonly string ShipFile = Path.Combine(AppContext.BaseDirectory, "Example.ship");

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Simulator.Command(command, TextWriter.Null);
    }

    // The example's start, then the frames that load the player's ship and wake it.
    static Ship StartSimulator()
    {
        Input.HoldMouseButton(1, false);
        Simulator.Start(ShipFile);
        Run("frames 2");
        return GameLogic.Current.PlayerShip;
    }

    static T Find<T>() where T : Component
    {
        return PlayerLoop.Objects.Where(g => g.active).Select(g => g.GetComponent<T>()).LastOrDefault(c => c != null);
    }

    static WeaponTurret Turret(Ship ship)
    {
        return ship.Parts.GetPartAt(new ColRow(1, 0)).GetComponent<WeaponTurret>();
    }

    static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
    {
        Assert.True(((Vector2)(expected - actual)).magnitude < tolerance, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void RightClickAndDragFlyTheShipThereTurned()
    {
        Ship ship = StartSimulator();
        Run("mouse 440 320", "right down", "frames 1", "mouse 320 320", "frames 1", "right up", "frames 500");
        AssertNear(new Vector3(6, 4, 0), ship.rigidbody.worldCenterOfMass);
        Assert.Equal(90, ship.transform.eulerAngles.z, 0);
        Assert.True(ship.rigidbody.velocity.magnitude < 0.01f);
        Transform moveTo = ship.MovementInput.MoveTo;
        AssertNear(ship.transform.position, moveTo.position);
        Assert.Equal(90, moveTo.eulerAngles.z, 0);
        List<Vector3> shadows = PlayerLoop.Objects.Where(g => g.name.EndsWith(" Move Shadow")).Select(g => g.transform.position).ToList();
        Assert.Equal(4, shadows.Count);
        foreach (ShipPart part in ship.Parts)
            Assert.Contains(shadows, shadow => ((Vector2)(shadow - part.transform.position)).magnitude < 0.05f);
    }

    [Fact]
    public void ShipTurnedBeforeItsMoveToMarkerIsMadeHoldsItsHeading()
    {
        Input.HoldMouseButton(1, false);
        Simulator.Start(ShipFile);
        Run("frames 1");
        Ship ship = GameLogic.Current.PlayerShip;
        ship.transform.eulerAngles = new Vector3(0, 0, 90);
        Run("frames 200");
        Assert.Equal(90, ship.MovementInput.MoveTo.eulerAngles.z, 0);
        Assert.Equal(90, ship.transform.eulerAngles.z, 0);
    }

    [Fact]
    public void ReticleStandsOnTheTargetAndHidesWithoutOne()
    {
        Ship ship = StartSimulator();
        Run("mouse 420 300", "key R", "frames 1");
        Target target = Find<Target>();
        ship.TargetManager.Target = target;
        Run("frames 1");
        Transform reticle = PlayerLoop.Objects.Single(g => g.name == "Reticle(Clone)").transform;
        Assert.True(reticle.gameObject.active);
        AssertNear(new Vector3(5, 3, 0), reticle.position);
        UnityEngine.Object.Destroy(target.gameObject);
        Run("frames 1");
        Assert.False(reticle.gameObject.active);
    }

    [Fact]
    public void TurretLeadsAMovingAsteroidFromAMovingShipAndHitsIt()
    {
        Ship ship = StartSimulator();
        ship.Parts.GetPartAt(new ColRow(0, 0)).HitPoints = 0;
        ship.rigidbody.velocity = new Vector3(3, 0, 0);
        Run("mouse 340 380", "key R", "frames 1");
        Rigidbody asteroid = Find<Asteroid>().rigidbody;
        asteroid.velocity = new Vector3(2, 0, 0);
        float nearest = float.MaxValue;
        for (int frame = 0; frame < 120 && GameLogic.Current.ShotsFired < 2; frame++)
        {
            Run("frames 1");
            Bullet bullet = Find<Bullet>();
            if (bullet != null && GameLogic.Current.ShotsFired == 1)
                nearest = Math.Min(nearest, ((Vector2)(bullet.transform.position - asteroid.transform.position)).magnitude);
        }
        Assert.True(nearest < 0.3f, "the bullet passed " + nearest + " from the asteroid");
    }

    [Fact]
    public void TurretFiresAtAnEnemyShipsParts()
    {
        WeaponTurret turret = Turret(StartSimulator());
        Ship.Load(ShipFile, GameLogic.Current.PartPrefabs, 20).transform.position = new Vector3(5, 4, 0);
        Run("frames 80");
        Assert.True(turret.Part.CurAmmo < 20);
        Assert.InRange(turret.transform.localEulerAngles.z, 35, 55);
    }

    [Theory]
    [InlineData(20, 360, 420, 240, false, true)]
    [InlineData(0, 360, 420, 240, false, false)]
    [InlineData(20, 360, 560, 240, false, false)]
    [InlineData(20, 90, 340, 340, false, false)]
    [InlineData(20, 360, -1, 0, true, true)]
    public void TurretFiresOnlyWithAmmoAndATargetInRangeAndArc(int ammo, float arc, float mouseX, float mouseY, bool autoFire, bool fires)
    {
        Ship ship = StartSimulator();
        WeaponTurret turret = Turret(ship);
        turret.Part.CurAmmo = ammo;
        turret.RotationArc = arc;
        GameLogic.Current.AutoFire = autoFire;
        if (mouseX >= 0)
            Run("mouse " + mouseX + " " + mouseY, "key R");
        Run("frames 80");
        Assert.Equal(fires, GameLogic.Current.ShotsFired > 0);
        Assert.Equal(fires ? ammo - GameLogic.Current.ShotsFired : ammo, turret.Part.CurAmmo);
    }

    [Fact]
    public void TurretRotationAndAmmoWrittenByOneTurretAreReadIntoAnother()
    {
        WeaponTurret writer = Turret(StartSimulator());
        writer.transform.localEulerAngles = new Vector3(0, 0, 30);
        writer.Part.CurAmmo = 7;
        WeaponTurret reader = ((ShipPart)UnityEngine.Object.Instantiate(GameLogic.Current.PartPrefabs[1])).GetComponent<WeaponTurret>();
        List<object> values = new List<object>();
        writer.OnSerializeNetworkView(new BitStream(values, true));
        reader.OnSerializeNetworkView(new BitStream(values, false));
        Assert.Equal(30, reader.transform.eulerAngles.z, 3);
        Assert.Equal(7, reader.Part.CurAmmo);
    }

    [Fact]
    public void SelectionOverlayDrawsALineToTheLiveManualTarget()
    {
        WeaponTurret turret = Turret(StartSimulator());
        Run("mouse 320 400", "key R", "frames 1");
        Target target = Find<Target>();
        turret.ManualTarget = target.GetTargetInfo();
        Run("frames 1");
        Assert.Equal(new[] { turret.transform.position, target.transform.position }, GL.Vertices);
        UnityEngine.Object.Destroy(target.gameObject);
        Run("frames 1");
        Assert.Empty(GL.Vertices);
    }

    [Fact]
    public void SimulatorScreenSpawnsDeletesAndCounts()
    {
        Ship ship = StartSimulator();
        Run("mouse 600 460", "key R", "frames 1");
        AssertNear(new Vector3(14, 11, 0), Find<Asteroid>().transform.position);
        Run("mouse 360 260", "key Delete", "frames 1");
        Assert.Null(ship.Parts.GetPartAt(new ColRow(2, 1)));
        Assert.Equal(4, ship.Parts.Count());
        Run("mouse 340 260", "key Delete", "frames 1");
        Assert.Null(ship.Parts.GetPartAt(new ColRow(1, 1)));
        Assert.Equal(3, ship.Parts.Count());
        Assert.Contains("Living People: 1", GUILayout.Shown);
        Assert.Contains("Dead People: 0", GUILayout.Shown);
        GameLogic.Current.ShotsFired = 5;
        Run("click Enable Traffic", "frames 1");
        Assert.True(GameLogic.Current.EnableTraffic);
        Assert.Equal(0, GameLogic.Current.ShotsFired);
        GameLogic.Current.ShotsFired = 2;
        Run("frames 49");
        Assert.Contains(GUILayout.Shown, line => line.StartsWith("Shots Per Second: 2"));
    }

    [Fact]
    public void ShipLoaderLoadsTheShipOnTheNextFrameIntoTheLevel()
    {
        Ship first = StartSimulator();
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "Hull 0 0\nBridge 0 1\n");
        ShipLoader.LoadShip(file);
        Run("frames 1");
        Assert.Equal(file, GameLogic.Current.PlayerShip.Filepath);
        Assert.False(first);
        Run("click Return to Builder", "frames 2");
        Assert.Equal("builder", Application.loadedLevelName);
        Assert.Equal(file, BuilderUI.Current.Ship.Filepath);
        Assert.Equal(2, BuilderUI.Current.Ship.Parts.Count());
    }

    [Fact]
    public void OneSidedThrustersReachOnlyTheAccelerationTheirDirectionsAllow()
    {
        ThrusterController thrusters = StartSimulator().MovementInput.GetComponent<ThrusterController>();
        thrusters.Thrusters = new[] { new Vector3(4, 0, 0), new Vector3(0, 3, 0), new Vector3(0, 0, 2) };
        AssertNear(new Vector3(4, 0, 0), thrusters.SetDesiredSRA(new Vector3(10, 0, 0)));
        AssertNear(new Vector3(0, 0, 0), thrusters.SetDesiredSRA(new Vector3(-10, -10, 0)));
        AssertNear(new Vector3(2, 3, 0), thrusters.SetDesiredSRA(new Vector3(2, 5, 0)));
        Assert.Equal(-0f, thrusters.SetDesiredSRA(new Vector3(0, 0, -1)).z, 3);
    }
}
