using UnityEngine;

public class Climber : MonoBehaviour
{
    public LayerMask WallLayers = 1 << 15;
    public float WallCheckDistance = 1;

    /// <summary>Ends a step over a wall that is in progress.</summary>
    public void ResetState() => GetComponent<Mover>().Stepping = false;

    /// <summary>No wall straight ahead, at knee height.</summary>
    public bool CanMoveForward() =>
        Physics2D.RaycastNonAlloc(transform.position + Vector3.up * 0.5f, transform.right, DetectionHelper.CastCheck, WallCheckDistance, WallLayers) == 0;

    public void Enable(bool enable) => enabled = enable;
}
