using System;
using System.Collections.Generic;

/// <summary>
/// Seeded random numbers, so the same seed replays the same game.
/// </summary>
public class QualeniaRandom
{
    Random mRandom;

    public QualeniaRandom() : this(Environment.TickCount)
    {
    }

    public QualeniaRandom(int seed)
    {
        mRandom = new Random(seed);
    }

    /// <summary>
    /// A number from 0 to n-1.
    /// </summary>
    public int Range(int n)
    {
        return mRandom.Next(n);
    }
}

public static class ListShuffleExtensions
{
    public static void Shuffle<T>(this List<T> list, QualeniaRandom r)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            var j = r.Range(i + 1);
            var t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }
}
