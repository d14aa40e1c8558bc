using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A zone of the character (vision, danger, alert) or a box that its owner strikes with.</summary>
[RequireComponent(typeof(BoxCollider2D))]
public class Trigger : MonoBehaviour
{
    /// <summary>A dash breaker strikes each frame while it is out, and each character once a dash.</summary>
    public bool Breaker;
    private HashSet<Character> struck;

    private void OnSpawned() => struck = new HashSet<Character>();

    private void Update()
    {
        if (Breaker) StartManualTrigger();
    }

    public void SetActive(bool active) => gameObject.SetActive(active);

    /// <summary>Hits once what lies in the box: characters take the owner's damage, destructible tiles are erased.</summary>
    public void StartManualTrigger()
    {
        var box = GetComponent<BoxCollider2D>();
        Vector3 center = transform.position + transform.TransformDirection(box.offset), half = (Vector3)box.size * 0.5f;
        var owner = transform.parent.GetComponent<Attacker>();
        foreach (var character in FindObjectsOfType<Character>())
        {
            var position = character.Components.Capsule.GetPosition();
            if (character.GetComponent<Attacker>() != owner && Math.Abs(position.x - center.x) <= half.x && Math.Abs(position.y - center.y) <= half.y)
            {
                if (!Breaker) owner.ApplyDamage(character.transform, owner.Damage, 0);
                else if (struck.Add(character)) character.GetComponent<Health>().TakeDamage(owner.Damage, owner.transform, DamageType.TankDash);
            }
        }
        var tiles = GameManager.Instance.GameplayTiles;
        var min = tiles.ClosestTileIndexFromWorld(center - half);
        var max = tiles.ClosestTileIndexFromWorld(center + half);
        for (int row = min.row; row <= max.row; row++)
            for (int column = min.column; column <= max.column; column++)
            {
                var index = new Rotorz.Tile.TileIndex(row, column);
                if (tiles.GetTileOrNull(index)?.GetUserFlag(Tile.UserFlag.Destructible) == true) tiles.EraseTile(index);
            }
    }
}
