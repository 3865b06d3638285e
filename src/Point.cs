/*
 * Integer grid coordinate compared by value through its own Equals(Point), with linear-search
 * helpers over lists. RemoveMeFrom copies a ReactiveCollection into a List to find an index, then
 * removes that index from the collection itself, so the collection's observers see the removal of
 * the first matching point.
 */
using UniRx;
using System.Collections.Generic;
using UnityEngine;

public class Point
{
    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public bool Equals(Point other)
    {
        // Overloads rather than overrides object.Equals, so only calls typed as Point use this
        // value comparison.
        return (this.x == other.x) && (this.y == other.y);
    }

    public bool IsContained(List<Point> list)
    {
        foreach (Point element in list)
        {
            if (this.Equals(element))
            {
                return true;
            }
        }
        return false;
    }

    public int FindIndexIn(List<Point> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if(this.Equals(list[i]))
            {
                return i;
            }
        }
        // Logs and returns -1 when no element matches; RemoveMeFrom relies on that -1.
        Debug.LogError("ERROR: 与えられたlistの中に見つかりません");
        return -1;
    }

    public bool RemoveMeFrom(ReactiveCollection<Point> list)
    {
        var index = this.FindIndexIn(new List<Point>(list));
        if(index == -1)
        {
            return false;
        }
        list.RemoveAt(index);
        return true;
    }
}
