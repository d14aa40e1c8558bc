using UnityEngine;

public static class Vectors
{
    /// <summary>
    /// Negates each component, e.g. (1, -2, 0) gives (-1, 2, 0).
    /// </summary>
    public static Vector3 Invert(Vector3 v) => v * -1f;
}
