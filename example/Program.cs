// The host's part: builds the prefabs and the level as Unity would load them, ticks frames and
// delivers what engine physics would. All behaviour lives in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rotorz.Tile;
using UnityEngine;

// BuildLevel must run before any spawn, because SpawnHuman and SpawnTank read the assets and the
// mutation it stores on Host.
Host.BuildLevel();
// Paints a four-tile column at column 9, rows 0 to 3, each flagged Destructible; the status line
// below counts how many of these tiles are still present each frame.
for (int row = 0; row < 4; row++) Host.Tiles.PaintTile(new TileIndex(row, 9), true, Tile.UserFlag.Destructible);
// The dictionary keys are the level-data names that SerializeInEditorAttribute applies to the new
// human; the guard sets only Attack Range, so its other fields keep the prefab's values.
var soldier = Host.SpawnHuman(13, new Dictionary<string, object> { ["Attitude"] = "Combative", ["Attack Range"] = 6f, ["Aim Range"] = 10f, ["Damage"] = 25f });
var guard = Host.SpawnHuman(17, new Dictionary<string, object> { ["Attack Range"] = 6f });
var tank = Host.SpawnTank(7);
// Both humans are turned to face the tank so that the IsInFront test in DeliverVision can pass;
// the tank then starts walking.
soldier.Mover.LookToward(tank.transform.position);
guard.Mover.LookToward(tank.transform.position);
tank.Mover.Move(MoveSpeed.Walk);

string last = null;
for (int frame = 0; frame < 200; frame++)
{
    // Vision is delivered both ways before the tick, so every behaviour reacts to this frame's
    // sight during the same Engine.Tick.
    Host.DeliverVision(soldier, tank);
    Host.DeliverVision(guard, tank);
    Host.DeliverVision(tank, soldier);
    Host.DeliverVision(tank, guard);
    // Stands in for a wall contact: only while the tank is moving, a ray from knee height (0.5 up)
    // cast 0.6 units along its facing that hits anything on layer 15 reports it stuck.
    if (tank.Mover.State == MoveableState.Moving && Physics2D.RaycastNonAlloc(tank.transform.position + Vector3.up * 0.5f, tank.transform.right, DetectionHelper.CastCheck, 0.6f, 1 << 15) > 0)
        tank.OnStuck();
    // At 0.05 s per tick, the 200 frames cover 10 seconds of game time.
    Engine.Tick(0.05f);
    // Positions are printed rounded to whole units, and a line is written only when this text
    // differs from the previous frame's, so the log shows changes rather than every frame.
    var now = $"soldier {soldier.State} x={soldier.transform.position.x:0} ammo={soldier.Weapon.Ammo} hp={soldier.Health.Hp} | guard {guard.State} ammo={guard.Weapon.Ammo}"
        + $" | tank {tank.Mover.State} x={tank.transform.position.x:0} hp={tank.Health.Hp} | wall tiles {Enumerable.Range(0, 4).Count(r => Host.Tiles.GetTileOrNull(new TileIndex(r, 9)) != null)}";
    if (now != last) Console.WriteLine($"t={Time.time:0.00}s {now}");
    last = now;
}
Console.WriteLine($"DNA {MutationSelector.Instance.Dna}, tank dead: {tank.Health.IsDead}");

/// <summary>The engine's side of the level: prefabs, spawning and the physics events the game reacts to.</summary>
public static class Host
{
    /// <summary>
    /// Filled in by BuildLevel; null until it has run.
    /// </summary>
    public static TileSystem Tiles;
    public static HumanAsset HumanAsset;
    public static PrefabAsset TankAsset;
    public static TankMutation TankMutation;

    public static void BuildLevel()
    {
        // The engine is reset before anything is created, so the level starts from a fresh engine.
        Engine.Reset();
        Tiles = new GameObject("Tiles").AddComponent<TileSystem>();
        // GameManager.Instance creates the manager when the scene has none, so this assignment
        // cannot fail for lack of one.
        GameManager.Instance.GameplayTiles = Tiles;
        var human = Prefab<HumanBehaviour>("Human");
        // Serialize writes the alert prefabs into the human's fields by reflection, bypassing
        // their access level.
        Serialize(human, "oneshotAlerter", Prefab<AlertEffect>("OneShotAlert").transform);
        var continuous = Prefab<AlertEffect>("ContinuousAlert");
        continuous.Continuous = true;
        Serialize(human, "continuousAlerter", continuous.transform);
        human.AlertedTimer.Duration = 3;
        human.FleeingTimer.Duration = 2;
        human.ScaredTimer.Duration = 2;
        human.ScreamedTimer.Duration = 2;
        human.TargetLostTimer.Duration = 1;
        // A flip interval is drawn between 2 and 4.
        human.FlipTimeRange = new Range { MinValue = 2, MaxValue = 4 };
        HumanAsset = new HumanAsset { name = "Soldier", Prefab = human.gameObject, ExplosionAssets = new[] { Effect<Transform>("Explosion") } };
        HumanAsset.Attachments["moving_attack"] = Prefab<Transform>("MovingAttack").gameObject;
        var attack = Prefab<Trigger>("TankAttack").GetComponent<BoxCollider2D>();
        // With size (2, 3) and offset (1.2, 1.5), the box spans local x 0.2 to 2.2 and y 0 to 3:
        // just in front of the tank, from the ground up.
        attack.size = new Vector2(2, 3);
        attack.offset = new Vector2(1.2f, 1.5f);
        var breaker = Prefab<Trigger>("DashBreaker");
        breaker.Breaker = true;
        TankMutation = new TankMutation
        {
            AttackTrigger = attack.transform, Explosion = Effect<Transform>("TankExplosion"), TankJumpExplosion = Effect<Transform>("JumpExplosion"),
            TankScream = Effect<BoxDetection>("TankScream"), DashBreaker = new PrefabAsset { name = "DashBreaker", Prefab = breaker.gameObject },
        };
        // The spit projectile and the tank damage type are set on the prefab before it is wrapped,
        // so they form part of the template that every spawned tank is created from.
        var tank = Prefab<TankBehaviour>("Tank");
        tank.SpitMutation = new SpitMutation();
        tank.SpitMutation.Tank.Projectile = Effect<Transform>("Spit");
        tank.Attacker.DamageType = DamageType.Tank;
        TankAsset = new PrefabAsset { name = "Tank", Prefab = tank.gameObject };
    }

    public static HumanBehaviour SpawnHuman(float x, IDictionary<string, object> levelData)
    {
        // The human is created at (x, 0); the level data is applied afterwards, so it overrides
        // the prefab values.
        var human = HumanAsset.CreateGameObject(null, new Vector3(x, 0), true);
        SerializeInEditorAttribute.Deserialize(human, levelData);
        return human.GetComponent<HumanBehaviour>();
    }

    public static TankBehaviour SpawnTank(float x)
    {
        var tank = TankAsset.CreateGameObject(null, new Vector3(x, 0), true).GetComponent<TankBehaviour>();
        // Every spawned tank is mutated with the shared TankMutation built in BuildLevel.
        tank.Mutate(TankMutation);
        return tank;
    }

    /// <summary>What the vision trigger would report: the target in front and within sight, or its loss.</summary>
    public static void DeliverVision(CharacterBehaviour viewer, CharacterBehaviour target)
    {
        // Sight requires that the viewer's Vision child and the target are active, that the target
        // is in front by IsInFront's sign test, and that the distance is within
        // VisionCone.Distance.
        bool sees = viewer.Vision.gameObject.activeInHierarchy && target.gameObject.activeInHierarchy
            && viewer.Attacker.IsInFront(target.transform) && Vector3.Distance(viewer.transform.position, target.transform.position) <= viewer.VisionCone.Distance;
        if (sees) viewer.OnVision(target.gameObject);
        else if (viewer.Attacker.Target == target.transform) viewer.OnVisionLost(target.gameObject);
    }

    /// <summary>A landing: the body is grounded again, then the behaviour hears of it.</summary>
    public static void Land(CharacterBehaviour character, float velocity)
    {
        // Grounding comes first, so handlers of OnHitGround that call CanMove, which requires
        // IsGrounded, already see the body on the ground.
        character.Mover.IsGrounded = true;
        character.OnHitGround(velocity);
    }

    /// <summary>
    /// Looks up an instance field, public or not, by name; a name with no such field makes GetField
    /// return null, and the SetValue call then throws.
    /// </summary>
    public static void Serialize(Component component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);

    static T Prefab<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        // The template is created inactive, so it takes no part in the frames itself.
        go.SetActive(false);
        // A T that is already present on the new object is reused, so a second one is not added.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// The PrefabAsset gets the same name as the GameObject it wraps.
    /// </summary>
    static PrefabAsset Effect<T>(string name) where T : Component => new PrefabAsset { name = name, Prefab = Prefab<T>(name).gameObject };
}
