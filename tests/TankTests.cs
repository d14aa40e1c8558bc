/*
 * Tests of tank behaviour, driven through the World base class. Each test gets a freshly built
 * level, spawns tanks and humans at x positions, and sometimes paints tiles or triggers events
 * directly. It then advances the engine with Run in 0.05-second frames and asserts on movement,
 * mutation, health and targeting state.
 */
using Rotorz.Tile;
using UnityEngine;
using Xunit;

public class TankJobs : World
{
    [Fact]
    public void StuckTankBreaksADestructibleWallTakingATenthOfItsDamage()
    {
        for (int row = 0; row < 4; row++) Host.Tiles.PaintTile(new TileIndex(row, 1), true, Tile.UserFlag.Destructible);
        var tank = Tank(0.4f);
        tank.Mover.Move(MoveSpeed.Walk);
        // Being stuck against a breakable wall makes the tank target the wall as a self attack and
        // stops its movement before any frame runs.
        tank.OnStuck();
        Assert.True(tank.Attacker.IsSelfAttack());
        Assert.Equal(MoveSpeed.None, tank.Mover.CurrentSpeed);

        // 0.6 s is 12 frames. Hp reads 99 afterwards, so breaking the wall cost the tank one
        // point.
        Run(0.6f);
        Assert.Null(Host.Tiles.GetTileOrNull(new TileIndex(0, 1)));
        Assert.Equal(99, tank.Health.Hp);
        // Ten more frames end the wall attack, and the tank goes back to walking at its earlier
        // speed.
        Run(0.5f);
        Assert.False(tank.Attacker.HasTarget());
        Assert.Equal(MoveSpeed.Walk, tank.Mover.CurrentSpeed);
    }

    [Fact]
    public void StuckTankBacksOffFromAWallThatDoesNotBreak()
    {
        // The tile has no Destructible flag, so OnStuck sets no target. The tank turns instead,
        // and FacesLeft checks for a negative transform.right.x.
        Host.Tiles.PaintTile(new TileIndex(0, 1), true);
        var tank = Tank(0.4f);
        tank.OnStuck();
        Assert.False(tank.Attacker.HasTarget());
        Assert.True(FacesLeft(tank));
    }

    [Fact]
    public void RunnerMutationDashesForItsDurationThenSlidesToAWalk()
    {
        var tank = Tank(0);
        tank.Mutate(new RunnerMutation());
        Assert.False(tank.SensesEnabled);
        Run(0.55f);
        Assert.Equal(MoveSpeed.Run, tank.Mover.CurrentSpeed);
        var breaker = tank.transform.Find("DashBreaker");
        Assert.True(breaker.gameObject.activeSelf);

        Run(1.75f);
        tank.CanStepOverWall();
        Run(0.65f);
        Assert.True(tank.Decelerating);
        Run(0.5f);
        Assert.Equal(MutationType.None, tank.Mutation.EffectType);
        Assert.Equal(MoveSpeed.Walk, tank.Mover.CurrentSpeed);
        Assert.False(breaker.gameObject.activeSelf);
    }

    [Fact]
    public void DashBreakerBreaksTheWallAheadAndHitsEachCharacterOnce()
    {
        // The wall stands at column 3, ahead of both humans at x 1 and 1.5. The dash lasts 1.5 s
        // (30 frames) and must pass them all.
        for (int row = 0; row < 4; row++) Host.Tiles.PaintTile(new TileIndex(row, 3), true, Tile.UserFlag.Destructible);
        var tank = Tank(0);
        var weak = Human(1, ("Health", 10f));
        var tough = Human(1.5f, ("Health", 30f));
        tank.Mutate(new RunnerMutation());
        Run(1.5f);
        Assert.Null(Host.Tiles.GetTileOrNull(new TileIndex(0, 3)));
        Assert.True(weak.Health.IsDead && weak.RiseOnDeath);
        // Tough falls from 30 to 20 even though the dash overlaps it across several frames, so it
        // takes a single 10-point hit.
        Assert.Equal(20, tough.Health.Hp);
    }

    [Fact]
    public void DashEndsAgainstAWallOnLandingFromASlideAndAtOnceInTheAir()
    {
        // Each tank, at x 0, 10 and 20, covers one case. The walled tank stops on the wall hit and
        // loses its mutation 11 frames later. The airborne tank keeps Run through a wall hit in
        // mid-fall. The sliding tank ends its mutation on landing.
        var walled = Tank(0);
        var airborne = Tank(10);
        var sliding = Tank(20);
        foreach (var tank in new[] { walled, airborne, sliding }) tank.Mutate(new RunnerMutation());
        Run(0.55f);
        walled.OnHitWall(new Vector2(-1, 0));
        Assert.Equal(MoveSpeed.None, walled.Mover.CurrentSpeed);
        airborne.Mover.Fall();
        airborne.OnHitWall(new Vector2(-1, 0));
        Assert.Equal(MutationType.Run, airborne.Mutation.EffectType);
        Run(0.55f);
        Assert.Equal(MutationType.None, walled.Mutation.EffectType);

        Run(1.5f);
        Assert.Equal(MutationType.None, airborne.Mutation.EffectType);
        Assert.True(sliding.Decelerating);
        sliding.Mover.Fall();
        Host.Land(sliding, 1);
        Assert.Equal(MutationType.None, sliding.Mutation.EffectType);
        Assert.False(sliding.Decelerating);
    }

    [Fact]
    public void TankJumpSpitAndScreamSpawnTheirEffects()
    {
        var tank = Tank(0);
        tank.Mutate(new CharacterMutation { EffectType = MutationType.Jump });
        tank.Mover.Fall();
        // Landing after a Jump mutation leaves senses disabled until StopJump clears the mutation
        // and shows the JumpExplosion child.
        Host.Land(tank, 1);
        Assert.False(tank.SensesEnabled);
        tank.StopJump();
        Assert.Equal(MutationType.None, tank.Mutation.EffectType);
        Assert.True(tank.transform.Find("JumpExplosion").gameObject.activeSelf);

        tank.OnSpit();
        // The tank stands at x 0, so the Spit object is spawned at an offset of (1, 1.5) from it.
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "Spit" && t.position == new Vector3(1, 1.5f));

        var ahead = Human(3);
        var behind = Human(-3);
        // Only the human at x 3, ahead of the tank, turns Screamed after one frame. The one at x
        // -3 stays Idle.
        tank.TankScream();
        Run(0.05f);
        Assert.Equal(BehaviourState.Screamed, ahead.State);
        Assert.Equal(BehaviourState.Idle, behind.State);
    }

    [Fact]
    public void SacrificeGivesDnaAnExplodingTankDiesOfAnyHitAndAStaticOneIsFrozen()
    {
        var sacrificed = Tank(0);
        sacrificed.Mover.Move(MoveSpeed.Walk);
        sacrificed.Mutate(new SacrificeMutation());
        Assert.True(sacrificed.Health.IsDead);
        Assert.Equal(Host.TankMutation.DnaGain, MutationSelector.Instance.Dna);

        var boomer = Tank(10);
        boomer.Mutate(new BoomerMutation());
        // A 1-point hit is enough to kill a tank with the Boomer mutation.
        Human(5).Attacker.ApplyDamage(boomer.transform, 1, 0);
        Assert.True(boomer.Health.IsDead);

        var still = Tank(20);
        still.Mover.Move(MoveSpeed.Walk);
        still.SetStatic();
        // Over 20 frames the sacrificed tank stays at x 0 although it was walking, and the static
        // tank stays at x 20.
        Run(1);
        Assert.Equal(0, sacrificed.transform.position.x);
        Assert.Equal(20, still.transform.position.x);
        Assert.True(still.Frozen);
        Assert.Equal("Static", still.AnimationController.Animator.State);
        still.UnsetStatic();
        Assert.False(still.Frozen);
        Assert.True(still.SensesEnabled);
    }

    [Fact]
    public void WalkingTankKillsTheClosestHumanItSeesThenWalksOnToTheNext()
    {
        var tank = Tank(0);
        var far = Human(9, ("Attitude", "Coward"));
        var near = Human(5, ("Attitude", "Coward"));
        // Damage 50 is set before the run. Both sightings are delivered every frame, yet the
        // nearer human at 5 is grabbed first.
        tank.Attacker.Damage = 50;
        tank.Mover.Move(MoveSpeed.Walk);
        Run(2.6f, (tank, far), (tank, near));
        Assert.True(near.IsGrabbed);
        Assert.Same(near.transform, tank.Attacker.Target);
        Assert.Equal(MoveSpeed.None, tank.Mover.CurrentSpeed);

        // A further 130 frames let the tank kill near and then walk on to kill far.
        Run(6.5f, (tank, far), (tank, near));
        Assert.True(near.Health.IsDead);
        Assert.True(far.Health.IsDead);
    }

    [Fact]
    public void TankFallsLandsAndWalksOnOrDiesOfAHardLanding()
    {
        var tank = Tank(0);
        tank.Attacker.SetTarget(Human(-2).transform);
        tank.Mover.Move(MoveSpeed.Walk);
        tank.Mover.Fall();
        tank.OnFall();
        Assert.False(tank.SensesEnabled);
        Assert.False(tank.Attacker.HasTarget());

        Host.Land(tank, 1);
        Assert.True(tank.SensesEnabled);
        Assert.Equal(MoveSpeed.None, tank.Mover.CurrentSpeed);
        tank.AfterHitGround();
        Assert.Equal(MoveSpeed.Walk, tank.Mover.CurrentSpeed);

        var heavy = Tank(10);
        heavy.Mover.Fall();
        Host.Land(heavy, 20);
        Assert.True(heavy.Health.IsDead);
    }

    [Fact]
    public void TankSteppingOverALedgeLandsOnItsTop()
    {
        // Unity's default BoxCollider2D is 1 by 1, so a ledge centred at y 0.5 has its top at y 1,
        // the height the tank must reach.
        var ledge = new GameObject("Ledge") { layer = 8 };
        ledge.AddComponent<BoxCollider2D>();
        ledge.transform.position = new Vector3(0, 0.5f);
        var tank = Tank(0);
        tank.Mover.Move(MoveSpeed.Walk);
        tank.CanStepOverWall();
        Run(0.55f);
        Assert.Equal(1, tank.transform.position.y, 3);
        Assert.Equal(MoveableState.Stand, tank.Mover.State);
    }

    [Fact]
    public void DespawnedTankDropsItsMutationTriggerAndDash()
    {
        var tank = Tank(0);
        tank.Mutate(new RunnerMutation());
        Run(0.55f);
        var trigger = tank.AttackTrigger;
        tank.Health.Hp = 30;
        // Despawning mid-dash with Hp lowered to 30 must clear the mutation, trigger and dash. It
        // also restores Walk as the default speed and Hp to 100.
        GamePoolManager.Instance.Despawn(tank.transform);
        Assert.Null(tank.TankMutation);
        Assert.Null(tank.AttackTrigger);
        Assert.False(trigger.gameObject.activeSelf);
        Assert.Equal(MutationType.None, tank.Mutation.EffectType);
        Assert.Equal(MoveSpeed.Walk, tank.DefaultSpeed);
        Assert.Equal(100, tank.Health.Hp);
    }
}
