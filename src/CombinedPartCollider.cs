/*
 * Holds a ship's bounding rectangle of cells and yields every cell in it, bottom row first and
 * left to right. Top and Right are excluded, and empty cells inside the box are included.
 */
using System.Collections.Generic;
using Ixmeno.Geometry.Dim2;
using UnityEngine;
public class CombinedPartCollider : MonoBehaviour
{
    [System.NonSerialized]
    public IntRect Cells;

    public Ship Ship
    {
        get { return GetComponent<Ship>(); }
    }

    public IEnumerable<ColRow> ColRowGrid()
    {
        for (int row = Cells.Bottom; row < Cells.Top; row++)
            for (int column = Cells.Left; column < Cells.Right; column++)
                yield return new ColRow(column, row);
    }
}
