/*
 * Maps each cell to at most one ship part. Add replaces any part already at that cell, Remove on
 * an empty cell does nothing, and GetPartAt gives null there. Enumeration follows dictionary
 * order, so callers sort when they need a stable order.
 */
using System.Collections;
using System.Collections.Generic;
public class PartManager : IEnumerable<ShipPart>
{
    private readonly Dictionary<ColRow, ShipPart> _parts = new Dictionary<ColRow, ShipPart>();

    public ShipPart GetPartAt(ColRow colRow)
    {
        ShipPart part;
        _parts.TryGetValue(colRow, out part);
        return part;
    }

    public void Add(ColRow colRow, ShipPart part)
    {
        _parts[colRow] = part;
    }

    public void Remove(ColRow colRow)
    {
        _parts.Remove(colRow);
    }

    public IEnumerator<ShipPart> GetEnumerator()
    {
        return _parts.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
