/*
 * Pairs a grid position with the block id placed there.
 */
using UnityEngine;

public struct MapCell
{
    public Point pos;
    public int id;

    public MapCell(Point pos, int id)
    {
        this.pos = pos;
        this.id = id;
    }
}
