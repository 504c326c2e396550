/*
 * Serializable pair of integers X and Y, filled by one constructor.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public struct Indexes
{
    public int X;
    public int Y;

    public Indexes(int x, int y)
    {
        X = x;
        Y = y;
    }
}
