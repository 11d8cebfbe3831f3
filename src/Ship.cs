/*
 * Load builds a ship object from a file, with one child part per line placed at its cell. It then
 * wraps the parts' bounding rectangle in a box collider, a CombinedPartCollider and a Rigidbody.
 * Start starts target input once, and each Update forwards movement and target input only while
 * this is GameLogic's player ship.
 */
using System;
using System.IO;
using Ixmeno.Geometry.Dim2;
using UnityEngine;
public class Ship : MonoBehaviour
{
    [System.NonSerialized]
    public string Filepath;
    [System.NonSerialized]
    public PartManager Parts = new PartManager();
    [System.NonSerialized]
    public MovementInput MovementInput;
    [System.NonSerialized]
    public TargetManager TargetManager;

    public void Start()
    {
        if (TargetManager != null)
            TargetManager.StartShipInput();
    }

    public void Update()
    {
        // The builder level has no GameLogic, so ships there take no input.
        if (GameLogic.Current == null || GameLogic.Current.PlayerShip != this)
            return;
        if (MovementInput != null)
            MovementInput.UpdateShipInput();
        if (TargetManager != null)
            TargetManager.UpdateShipInput();
    }

    public ColRow ColRowAtScreenPoint(Vector3 screenPoint)
    {
        // Screen to world through the main camera, then into ship space. Parts sit at integer
        // local positions, so rounding picks the nearest cell: local (1.4, -0.6) gives (1, -1).
        Vector3 local = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(screenPoint));
        return new ColRow(Mathf.RoundToInt(local.x), Mathf.RoundToInt(local.y));
    }

    // Each line of a ship file is a part: its prefab's name, then its column and row.
    public static Ship Load(string filepath, ShipPart[] partPrefabs, int layer)
    {
        GameObject shipObject = new GameObject(Path.GetFileNameWithoutExtension(filepath));
        shipObject.layer = layer;
        Ship ship = shipObject.AddComponent<Ship>();
        ship.Filepath = filepath;
        IntRect? cells = null;
        foreach (string line in File.ReadAllLines(filepath))
        {
            // Repeated spaces are dropped, and any line without exactly three words is skipped.
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 3)
                continue;
            // The first word must match a prefab's name exactly, and the coordinates must parse as
            // integers or int.Parse throws.
            ShipPart part = (ShipPart)Instantiate(Array.Find(partPrefabs, p => p.name == words[0]));
            part.ColRow = new ColRow(int.Parse(words[1]), int.Parse(words[2]));
            part.transform.parent = shipObject.transform;
            part.transform.localPosition = new Vector3(part.ColRow.Column, part.ColRow.Row, 0);
            ship.Parts.Add(part.ColRow, part);
            IntRect cell = new IntRect(part.ColRow.Column, part.ColRow.Row, 1, 1);
            // Grows to the bounding box of all parts: cells (0, 0) and (2, 1) give (0, 0, 3, 2).
            cells = cells.HasValue ? cells.Value.Union(cell) : cell;
        }
        // A file with no part lines leaves cells null, and the next line throws
        // InvalidOperationException.
        BoxCollider box = shipObject.AddComponent<BoxCollider>();
        // Each part is centred on its integer position, so the box spans X - 0.5 to X + Width -
        // 0.5. X 0 with Width 3 gives centre 1 and covers -0.5 to 2.5.
        box.center = new Vector3(cells.Value.X + (cells.Value.Width - 1) / 2f, cells.Value.Y + (cells.Value.Height - 1) / 2f, 0);
        box.size = new Vector3(cells.Value.Width, cells.Value.Height, 1);
        shipObject.AddComponent<CombinedPartCollider>().Cells = cells.Value;
        // The centre of mass is the bounding box centre, not weighted by where parts actually are.
        shipObject.AddComponent<Rigidbody>().centerOfMass = box.center;
        return ship;
    }
}
