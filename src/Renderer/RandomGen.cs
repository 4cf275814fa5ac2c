using System;

/// <summary>
/// Shared random numbers. Declared outside any namespace so every caller sees it unqualified.
/// </summary>
public static class RandomGen
{
    static Random m_random = new Random();

    /// <summary>A float in [min, max).</summary>
    public static float GetRand(float min, float max)
    {
        return min + (float)m_random.NextDouble() * (max - min);
    }

    /// <summary>An int in [min, max): max is exclusive, so GetRandInt(0, list.Count) indexes a list.</summary>
    public static int GetRandInt(int min, int max)
    {
        return max <= min ? min : m_random.Next(min, max);
    }
}
