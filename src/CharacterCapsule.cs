using UnityEngine;

/// <summary>The body's capsule; its centre is what others aim at.</summary>
public class CharacterCapsule : MonoBehaviour
{
    public Vector3 Center = new Vector3(0, 0.9f);

    public Vector3 GetPosition() => transform.position + Center;
}
