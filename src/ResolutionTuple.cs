/*
 * Pairs two integers, X and Y, in a mutable value-type struct.
 */
using UnityEngine;

public struct ResolutionTuple
{
    public int X;
    public int Y;

    public ResolutionTuple(int x, int y)
    {
        this.X = x;
        this.Y = y;
    }
}
