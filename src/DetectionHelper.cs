/*
 * Eight shared raycast hit slots that non-allocating casts write into.
 */
using UnityEngine;

public static class DetectionHelper
{
    public static RaycastHit2D[] CastCheck { get; } = new RaycastHit2D[8];
}
