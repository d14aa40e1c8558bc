using System;
using System.Linq;
using UnityEngine;

/// <summary>The rays a character sees with: a cone turned by a direction and a deviation from its facing.</summary>
public class VisionCone : MonoBehaviour
{
    public int RayCount { get; set; } = 5;
    public float Angle { get; set; } = 60;
    public float Distance { get; set; } = 8;
    public float DeviationAngle { get; set; }
    public float DirectionAngle { get; private set; }
    public float[] RayAngles { get; private set; } = new float[0];

    /// <summary>Spreads the rays over the cone; without force only when the ray count changed.</summary>
    public void UpdateAngles(bool force)
    {
        if (!force && RayAngles.Length == RayCount) return;
        RayAngles = Enumerable.Range(0, RayCount)
            .Select(i => DirectionAngle + DeviationAngle - Angle / 2 + Angle * i / Math.Max(1, RayCount - 1)).ToArray();
    }

    public void ResetDirection() => DirectionAngle = 0;

    public void ResetDeviationAngle() => DeviationAngle = 0;

    /// <summary>Turns the cone toward the position and returns the angle, kept within the range.</summary>
    public float LookAt(Vector3 position, Range angleRange) => DirectionAngle = GetAngle(position, angleRange, false);

    /// <summary>The angle from the facing to the position, kept within the range; relative, from the cone's direction.</summary>
    public float GetAngle(Vector3 position, Range angleRange, bool relative)
    {
        var toTarget = position - transform.position;
        var angle = (float)(Math.Atan2(toTarget.y, Math.Abs(toTarget.x)) * 180 / Math.PI);
        return Math.Clamp(angle, angleRange.MinValue, angleRange.MaxValue) - (relative ? DirectionAngle : 0);
    }
}
