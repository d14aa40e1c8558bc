/*
 * Screams once, on its first update after spawning, at every character that lies inside the box
 * centred on Origin plus Offset and has a clear line from CheckObstaclesOrigin, then despawns
 * itself.
 */
using System;
using UnityEngine;

/// <summary>A scream box: screams at the characters in the box that no obstacle hides, then goes back to the pool.</summary>
public class BoxDetection : MonoBehaviour
{
    public Transform Origin { get; set; }
    public Transform CheckObstaclesOrigin { get; set; }
    public Vector3 Offset { get; set; }
    public Vector2 Size { get; set; }
    public LayerMask Obstacles = 1 << 15;

    private void Update()
    {
        Vector3 center = Origin.position + Offset;
        foreach (var character in FindObjectsOfType<Character>())
        {
            var position = character.transform.position;
            var toTarget = position - CheckObstaclesOrigin.position;
            // The containment test uses half the size on each axis: with Size (4, 2), a character
            // up to 2 units across and 1 unit vertically from the centre is inside.
            if (Math.Abs(position.x - center.x) > Size.x / 2 || Math.Abs(position.y - center.y) > Size.y / 2) continue;
            // The ray length equals the distance to the character, so only obstacles that lie
            // between them can hide it.
            if (Physics2D.RaycastNonAlloc(CheckObstaclesOrigin.position, toTarget, DetectionHelper.CastCheck, toTarget.magnitude, Obstacles) > 0) continue;
            character.Behaviour.OnScreamStart(Origin.position);
        }
        GamePoolManager.Instance.Despawn(transform);
    }
}
