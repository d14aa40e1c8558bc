using System;

[Serializable]
public struct Range
{
    public float MinValue;
    public float MaxValue;

    /// <summary>The same seed always gives the same value in the range.</summary>
    public float GetRandom(int seed) => MinValue + (float)new Random(seed).NextDouble() * (MaxValue - MinValue);
}
