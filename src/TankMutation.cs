using UnityEngine;

/// <summary>The transformation into a tank, with the assets of its effects.</summary>
public class TankMutation : CharacterMutation
{
    public int DnaGain = 20;
    public PrefabAsset Explosion;
    public PrefabAsset TankJumpExplosion;
    public PrefabAsset TankScream;
    public Vector2 TankScreamSize = new Vector2(6, 3);
    public float DashDuration = 2;
    public PrefabAsset DashBreaker;
    public Transform AttackTrigger;

    /// <summary>Spawns the box that breaks what the dash runs into, ahead of the owner.</summary>
    public GameObject SpawnDashBreaker(CharacterBehaviour owner, Vector2 size, Vector2 offset)
    {
        var breaker = DashBreaker.CreateGameObject(owner.transform);
        var box = breaker.GetComponent<BoxCollider2D>();
        box.size = size;
        box.offset = offset;
        return breaker;
    }
}
