/*
 * Exercises a human's everyday jobs from spawn to despawn: idling and patrolling, relaying alerts,
 * attacking by attitude, shooting and reloading, aiming, fleeing, taking damage and dying,
 * falling, mutating and going through the pool. Each test builds humans and tanks on the World
 * fixture at given x positions, drives them by calling handlers such as OnVision, OnAlert or
 * OnDamage directly, and advances time with Run so timed steps can finish. The asserts read state
 * from the behaviour, its mover, weapon and health, and from singletons such as GameSoundManager,
 * EndGameCondition and MutationSelector. Humans start facing right, and FacesLeft checks against
 * that.
 */
using UnityEngine;
using Xunit;

public class HumanJobs : World
{
    [Fact]
    public void IdleHumanFlipsOnItsSeedAndResumesAnInterruptedPatrol()
    {
        var human = Human(0, ("Random Flip", true), ("Random Flip Seed", 7));
        // FlipTimeRange.GetRandom(7) is the wait drawn from seed 7, and 0.6 s more lets the flip
        // finish; the asserts then expect the human facing left and its seed moved on to 9.
        Run(human.FlipTimeRange.GetRandom(7) + 0.6f);
        Assert.True(FacesLeft(human));
        Assert.Equal(9, human.RandomFlipSeed);

        human.Patroller.StartPatrol(true);
        // Starting a patrol with true leaves the human's senses ignored.
        Assert.True(human.SensesIgnored);
        human.Patroller.Interrupt();
        human.Mover.Stop();
        // After an interruption and a stop, one 0.05 s step is enough for the patroller to resume
        // in Acting at walking speed.
        Run(0.05f);
        Assert.Equal(Patroller.PatrolState.Acting, human.Patroller.State);
        Assert.Equal(MoveSpeed.Walk, human.Mover.CurrentSpeed);
    }

    [Fact]
    public void SeeingAZombieAlertsRelaysToHumansInRadiusAndCalmsDown()
    {
        var soldier = Human(0);
        var near = Human(3);
        var far = Human(10);
        var tank = Tank(-5);
        // Seeing the tank at -5 alerts the soldier at once; on the next step the relay reaches the
        // human at 3 but not the one at 10, and the alert level reads 2.
        soldier.OnVision(tank.gameObject);
        Assert.Equal(BehaviourState.StartAlert, soldier.State);
        Assert.True(soldier.AlertReporter.Alerted);

        Run(0.05f);
        Assert.Equal(BehaviourState.StartAlert, near.State);
        Assert.Equal(BehaviourState.Idle, far.State);
        Assert.Equal(2, GameSoundManager.Instance.AlertLevel);

        // Half a second later the soldier is Alerted and has moved left of 0, toward the tank.
        Run(0.5f);
        Assert.Equal(BehaviourState.Alerted, soldier.State);
        Assert.True(soldier.transform.position.x < 0);

        // Four more seconds bring it back to Idle and clear the reporter's Alerted flag.
        Run(4);
        Assert.Equal(BehaviourState.Idle, soldier.State);
        Assert.False(soldier.AlertReporter.Alerted);
    }

    [Fact]
    public void AlertedHumansChargeShootOrFleeByAttitude()
    {
        var tank = Tank(-8);
        var charger = Human(0);
        var shooter = Human(-4, ("Attack Range", 6f));
        var neutral = Human(-6, ("Attitude", "Neutral"));
        var coward = Human(-5, ("Attitude", "Fearfull"));
        foreach (var human in new[] { charger, shooter, neutral, coward })
        {
            // ContinueAlert first, so the sighting goes straight to the attitude's reaction: the
            // default human at 0 charges left, the one at -4 with range 6 (tank 4 away) shoots,
            // Neutral at -6 (2 away) attacks, and Fearfull at -5 flees right.
            human.ContinueAlert();
            human.OnVision(tank.gameObject);
        }
        Assert.Equal(BehaviourState.Charging, charger.State);
        Assert.Equal(MoveSpeed.Run, charger.Mover.CurrentSpeed);
        Assert.True(FacesLeft(charger));
        Assert.Equal(BehaviourState.Attacking, shooter.State);
        Assert.True(shooter.Weapon.IsTarget(tank.transform));
        Assert.Equal(BehaviourState.Attacking, neutral.State);
        Assert.Equal(BehaviourState.Fleeing, coward.State);
        Assert.False(FacesLeft(coward));

        // An alert reaching a human that is already charging leaves the global alert level at 0.
        charger.OnAlert(tank.gameObject, tank.transform.position, 4);
        Assert.Equal(0, GameSoundManager.Instance.AlertLevel);
    }

    [Fact]
    public void LostTargetsSendTheHumanBackToTheAlert()
    {
        var tank = Tank(-8);
        var charger = Human(0, ("VisionFollowTarget", true));
        charger.ContinueAlert();
        charger.OnVision(tank.gameObject);
        // With VisionFollowTarget set, the charger falls back to Alerted within 0.1 s.
        Run(0.1f);
        Assert.Equal(BehaviourState.Alerted, charger.State);

        var shooter = Human(-6, ("Attack Range", 6f));
        shooter.ContinueAlert();
        shooter.OnVision(tank.gameObject);
        // At -30 the tank is 24 units from the shooter at -6, beyond its range of 6, so 0.1 s
        // later the shooter is Alerted with no target, and 1.1 s after that its animator plays
        // AlertStand.
        tank.transform.position = new Vector3(-30, 0);
        Run(0.1f);
        Assert.Equal(BehaviourState.Alerted, shooter.State);
        Assert.False(shooter.Attacker.HasTarget());
        Run(1.1f);
        Assert.Equal("AlertStand", shooter.HumanAnimation.Animator.State);
    }

    [Fact]
    public void HumanShootsReloadsWhenEmptyAndShootsAgain()
    {
        var tank = Tank(-3);
        var human = Human(0, ("Attack Range", 6f));
        human.Weapon.Ammo = 1;
        human.ContinueAlert();
        human.OnVision(tank.gameObject);
        // With one round, the first shot within 0.7 s takes the tank from 100 to 90 and empties
        // the weapon, which then reloads.
        Run(0.7f);
        Assert.Equal(90, tank.Health.Hp);
        Assert.Equal(WeaponState.Reloading, human.Weapon.State);

        // 2.2 s later a second shot leaves 80, and the magazine reads 5: a full load of 6 less
        // that shot.
        Run(2.2f);
        Assert.Equal(80, tank.Health.Hp);
        Assert.Equal(5, human.Weapon.Ammo);
    }

    [Fact]
    public void SoldierTurnsFromAKilledZombieToTheNextOne()
    {
        var near = Tank(-3);
        var far = Tank(-5.5f);
        var soldier = Human(0, ("Attack Range", 6f), ("Damage", 25f));
        // The soldier first faces the nearer tank at -3; within 10 s both tanks must be dead, the
        // farther one at -5.5 still inside the range of 6.
        soldier.Mover.LookToward(near.transform.position);
        Run(10, (soldier, near), (soldier, far));
        Assert.True(near.Health.IsDead);
        Assert.True(far.Health.IsDead);
    }

    [Fact]
    public void InvincibleOnAttackLastsUntilTheAttackStops()
    {
        var tank = Tank(-3);
        var human = Human(0, ("InvincibleOnAttack", true), ("Attack Range", 6f));
        human.ContinueAlert();
        human.OnVision(tank.gameObject);
        Run(0.3f);
        // While attacking, the InvincibleOnAttack human takes a 30-point hit without losing hp.
        tank.Attacker.ApplyDamage(human.transform, 30, 0);
        Assert.Equal(100, human.Health.Hp);

        human.Weapon.RemoveTarget();
        Run(1);
        // Once the weapon's target is removed and a second has passed, the same hit takes 100 down
        // to 70.
        tank.Attacker.ApplyDamage(human.transform, 30, 0);
        Assert.Equal(70, human.Health.Hp);
    }

    [Fact]
    public void MovingAttackAttachmentIsSpawnedOnceAndDroppedWhenStopping()
    {
        var human = Human(0);
        human.StartMovingAttack();
        var attachment = human.MovingAttack;
        // The second call reuses the attachment spawned by the first, which is parented to the
        // human.
        human.StartMovingAttack();
        Assert.Same(attachment, human.MovingAttack);
        Assert.Same(human.transform, attachment.parent);

        human.Mover.Move(MoveSpeed.Run);
        // Stopping after a run clears MovingAttack and deactivates the attachment.
        human.Mover.Stop();
        Assert.Null(human.MovingAttack);
        Assert.False(attachment.gameObject.activeSelf);
    }

    [Fact]
    public void AimingTweensTheVisionSweepsItsDeviationAndStops()
    {
        var human = Human(0, ("VisionFollowTarget", true));
        human.Mover.LookToward(new Vector3(-1, 0));
        // The deviation reaching 30 after Run(0.5f) shows the first argument is the target angle
        // and 0.5 its tween time; while aiming, the cone uses the shared asset's aim ray count.
        human.AimToward(30, false, 0.5f, true, true, false, new Range { MinValue = -10, MaxValue = 10 }, 1, true);
        Run(0.5f);
        Assert.InRange(human.VisionCone.DeviationAngle, 29.9f, 30.1f);
        Assert.Equal(human.SharedAsset.AimRayCount, human.VisionCone.RayCount);

        Run(1.05f);
        // 1.05 s later the deviation reads about 20, that is 30 plus the range's minimum of -10,
        // and the effect animator's z rotation mirrors it; after 0.5 s more it is back near 30.
        Assert.InRange(human.VisionCone.DeviationAngle, 19.9f, 21);
        Assert.Equal(-human.VisionCone.DeviationAngle, human.HumanAnimation.EffectAnimator.transform.localRotation.z);
        Run(0.5f);
        Assert.InRange(human.VisionCone.DeviationAngle, 29, 35);

        // Stopping brings the deviation back to 0 within 0.5 s and restores the normal ray count
        // and Idle.
        human.StopAiming(true, true);
        Run(0.5f);
        Assert.Equal(0, human.VisionCone.DeviationAngle);
        Assert.Equal(human.SharedAsset.RayCount, human.VisionCone.RayCount);
        Assert.Equal(BehaviourState.Idle, human.State);
    }

    [Fact]
    public void FleeingHumanRunsAwayThenTurnsBackToTheAlert()
    {
        var tank = Tank(-3);
        var human = Human(0, ("Attitude", "Fearfull"));
        human.ContinueAlert();
        // A Fearfull human that sees the tank at -3 during an alert flees right past x = 3 within
        // one second; after 1.2 s more it stops, turns left to face the tank and is Alerted.
        human.OnVision(tank.gameObject);
        Run(1);
        Assert.Equal(BehaviourState.Fleeing, human.State);
        Assert.True(human.transform.position.x > 3);

        Run(1.2f);
        Assert.Equal(BehaviourState.Alerted, human.State);
        Assert.True(FacesLeft(human));
        Assert.Equal(MoveSpeed.None, human.Mover.CurrentSpeed);
    }

    [Fact]
    public void ADoorOpensForAFleeingHumanAndALockedOneCornersIt()
    {
        var human = Human(0, ("Attitude", "Fearfull"));
        human.Flee(new Vector3(-3, 0));
        var door = new GameObject("Door").AddComponent<DoorBehaviour>();
        door.Tags.AddTags(Tag.Interactable);
        // A door tagged Interactable near a fleeing human is opened (Active) and the flight keeps
        // running; a locked one leaves the human Scared and standing still.
        human.OnInteractNearby(door.gameObject);
        Assert.Equal(InteractableState.Active, door.State);
        Assert.Equal(MoveSpeed.Run, human.Mover.CurrentSpeed);

        var locked = new GameObject("Locked").AddComponent<DoorBehaviour>();
        locked.Locked = true;
        locked.Tags.AddTags(Tag.Interactable);
        human.OnInteractNearby(locked.gameObject);
        Assert.Equal(BehaviourState.Scared, human.State);
        Assert.Equal(MoveSpeed.None, human.Mover.CurrentSpeed);
    }

    [Fact]
    public void DamagedHumanTurnsToItsAttackerAndRecoversAlerted()
    {
        var tank = Tank(-2);
        var human = Human(0);
        // A 30-point hit from the tank at -2 takes 100 to 70, puts the human in Attacked and turns
        // it left toward the tank; once the damage ends it is Alerted.
        tank.Attacker.ApplyDamage(human.transform, 30, 0);
        Assert.Equal(70, human.Health.Hp);
        Assert.Equal(BehaviourState.Attacked, human.State);
        Assert.True(FacesLeft(human));

        human.OnDamageEnd();
        Assert.Equal(BehaviourState.Alerted, human.State);
    }

    [Fact]
    public void KilledHumanGivesDnaAndCountsForTheLevel()
    {
        var tank = Tank(-2);
        var human = Human(0);
        // 200 exceeds the 100 hp: the DNA total gains GameConf.AdnGain, the kill condition counts
        // the human and drops it from its list, and the body will rise.
        tank.Attacker.ApplyDamage(human.transform, 200, 0);
        Assert.True(human.Health.IsDead);
        Assert.Equal(GameConf.AdnGain, MutationSelector.Instance.Dna);
        Assert.Equal(1, EndGameCondition.Instance.KillHumanCondition.Killed);
        Assert.DoesNotContain(human, EndGameCondition.Instance.KillHumanCondition.Humans);
        Assert.True(human.EndGameTarget.Killed);
        Assert.True(human.RiseOnDeath);
    }

    [Fact]
    public void HardLandingKillsAndASoftOneStops()
    {
        var human = Human(0);
        human.Mover.Move(MoveSpeed.Walk);
        // Landing at speed 5 only stops a walking human; landing exactly at the fall damage's
        // DeathVelocityThreshold kills it, so the threshold itself counts as fatal.
        Host.Land(human, 5);
        Assert.False(human.Health.IsDead);
        Assert.Equal(MoveSpeed.None, human.Mover.CurrentSpeed);
        Host.Land(human, human.FallDamage.DeathVelocityThreshold);
        Assert.True(human.Health.IsDead);
    }

    [Fact]
    public void GrabbedHumanIsHeldUntilItsAssailantLetsGo()
    {
        var tank = Tank(-1);
        var human = Human(0);
        tank.OnVision(human.gameObject);
        // The tank at -1 sees the human and grabs it within 0.1 s: the human is Attacked, holds
        // the tank's Attacker as Assailant, is marked IsIgnoredByAttacker and faces the tank.
        Run(0.1f);
        Assert.True(human.IsGrabbed);
        Assert.Equal(BehaviourState.Attacked, human.State);
        Assert.Same(tank.Attacker, human.Assailant);
        Assert.True(human.IsIgnoredByAttacker);
        Assert.True(FacesLeft(human));

        // Killing the grabber with fire frees the human on the next step and leaves it Alerted.
        tank.Health.Kill(null, DamageType.Fire);
        Run(0.05f);
        Assert.False(human.IsGrabbed);
        Assert.Null(human.Assailant);
        Assert.False(human.IsIgnoredByAttacker);
        Assert.Equal(BehaviourState.Alerted, human.State);
    }

    [Fact]
    public void ScreamedHumanLosesItsSensesThenRaisesAnAlert()
    {
        var human = Human(0);
        string signal = null;
        // Keeps the last signal raised through the character's signal proxy.
        human.Character.Components.CharacterSignalProxy.Signal += s => signal = s;
        // A scream from x = -2 sets Screamed, turns the senses off and signals "Screamed"; 2.6 s
        // later the senses are back and an alert starts.
        human.OnScreamStart(new Vector3(-2, 0));
        Assert.Equal(BehaviourState.Screamed, human.State);
        Assert.False(human.SensesEnabled);
        Assert.Equal("Screamed", signal);

        Run(2.6f);
        Assert.Equal(BehaviourState.StartAlert, human.State);
        Assert.True(human.SensesEnabled);
    }

    [Fact]
    public void HumansFleeABoomerThatThenExplodes()
    {
        var tank = Tank(0);
        var human = Human(2, ("FleeBeforeZombieExplode", true));
        // The Boomer mutation sets the tank exploding, and the human at 2 with
        // FleeBeforeZombieExplode flees right with its senses off; after 1.05 s the tank is dead
        // and a TankExplosion object sits at its spot, the origin.
        tank.Mutate(new BoomerMutation());
        Assert.Equal(BehaviourState.Fleeing, human.State);
        Assert.False(FacesLeft(human));
        Assert.False(human.SensesEnabled);
        Assert.True(tank.Exploding);

        Run(1.05f);
        Assert.True(tank.Health.IsDead);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "TankExplosion" && t.position == Vector3.zero);
    }

    [Fact]
    public void HumanExplodesIntoItsAssetAndRepulseFreezesIt()
    {
        var human = Human(3);
        // Explode(0) kills the human and leaves an Explosion object at its position (3, 0).
        human.Explode(0);
        Assert.True(human.Health.IsDead);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "Explosion" && t.position == new Vector3(3, 0));

        var other = Human(0);
        other.Mover.Move(MoveSpeed.Walk);
        // OnRepulse(true) freezes a walking human, disables its Rage and stops it.
        other.OnRepulse(true);
        Assert.True(other.Frozen);
        Assert.False(other.Rage.enabled);
        Assert.Equal(MoveSpeed.None, other.Mover.CurrentSpeed);
    }

    [Fact]
    public void FallingHumanDropsItsSensesAndWalksOnAfterLanding()
    {
        var human = Human(0);
        human.Mover.Move(MoveSpeed.Walk);
        human.Mover.Fall();
        human.OnFall();
        Assert.False(human.SensesEnabled);

        // Landing at speed 1 turns the senses back on and stops the human; AfterHitGround then
        // resumes the walk it had before the fall.
        Host.Land(human, 1);
        Assert.True(human.SensesEnabled);
        Assert.Equal(MoveSpeed.None, human.Mover.CurrentSpeed);
        human.AfterHitGround();
        Assert.Equal(MoveSpeed.Walk, human.Mover.CurrentSpeed);
    }

    [Fact]
    public void WallsForcesAndLedgesMoveTheHuman()
    {
        var human = Human(0);
        human.Mover.Fall();
        // Hitting a wall on the left while falling sets the body's velocity to (-0.5, -0.5).
        human.OnHitWall(new Vector2(-1, 0));
        Assert.True(new Vector3(-0.5f, -0.5f) == human.Body.velocity);

        Host.Land(human, 0);
        human.Mover.Move(MoveSpeed.Walk);
        // CanStepOverWall while walking enters Stepping, which ends within 0.55 s with Moving
        // again; a fall during a step wins and sets Falling.
        human.CanStepOverWall();
        Assert.Equal(MoveableState.Stepping, human.Mover.State);
        Run(0.55f);
        Assert.Equal(MoveableState.Moving, human.Mover.State);

        human.CanStepOverWall();
        human.OnFall();
        Assert.Equal(MoveableState.Falling, human.Mover.State);

        Host.Land(human, 0);
        // A force applied after landing leaves the human Alerted with its senses off.
        human.OnApplyForce();
        Assert.Equal(BehaviourState.Alerted, human.State);
        Assert.False(human.SensesEnabled);
    }

    [Fact]
    public void LevelDataIsAppliedToTheSpawnedHuman()
    {
        // The spawned human comes out VIP-tagged with 40 hp, range 3, fire damage and a vision
        // distance of 5, and with "Is Invincible?" set a 10-point hit leaves it at 40.
        var human = Human(0, ("Is Vip", true), ("Health", 40f), ("Attack Range", 3f), ("Damage Type", "Fire"), ("Vison", 5f), ("Is Invincible?", true), ("Random Flip Seed", 20000));
        Assert.True(human.Tags.HasAny(Tag.Vip));
        Assert.Equal(40, human.Health.Hp);
        Assert.Equal(3, human.Attacker.AttackRange);
        Assert.Equal(DamageType.Fire, human.Attacker.DamageType);
        Assert.Equal(5, human.VisionCone.Distance);
        Tank(-1).Attacker.ApplyDamage(human.transform, 10, 0);
        Assert.Equal(40, human.Health.Hp);

        // A Health setting of 0 spawns the human already dead.
        Assert.True(Human(5, ("Health", 0f)).Health.IsDead);
        human.SendMessage("OnPaint");
        // OnPaint re-rolls the flip seed: starting from 20000, it lands within -10000 to 9999.
        Assert.InRange(human.RandomFlipSeed, -10000, 9999);
    }

    [Fact]
    public void PooledHumanRegistersLeavesWhenInactiveAndIsResetOnDespawn()
    {
        var humans = EndGameCondition.Instance.KillHumanCondition.Humans;
        var human = Human(0, ("Is Vip", true));
        Assert.Contains(human, humans);
        // Deactivating takes the human out of the kill condition's list and disables its capsule;
        // reactivating puts it back.
        human.SetActive(false);
        Assert.DoesNotContain(human, humans);
        Assert.False(human.Capsule.enabled);
        human.SetActive(true);
        Assert.Contains(human, humans);

        human.OnScreamStart(Vector3.zero);
        human.Health.Hp = 10;
        // Despawning after a scream and a drop to 10 hp unregisters the human and resets its
        // state, hp, tags and senses; the next Human(3) reuses the same object and registers it
        // again.
        GamePoolManager.Instance.Despawn(human.transform);
        Assert.DoesNotContain(human, humans);
        Assert.Equal(BehaviourState.Idle, human.State);
        Assert.Equal(100, human.Health.Hp);
        Assert.False(human.Tags.HasAny(Tag.Vip));
        Assert.True(human.SensesEnabled);

        Assert.Same(human, Human(3));
        Assert.Contains(human, humans);
    }

    [Fact]
    public void RespawnedCharactersActLikeNewOnes()
    {
        var tank = Tank(-3);
        var human = Human(0, ("RelayAlertOverTime", true));
        var bystander = Human(3);
        human.Mutate(new RunnerMutation());
        human.Weapon.Ammo = 2;
        human.Weapon.StartReload();
        human.Mover.LookToward(tank.transform.position);
        human.OnVision(tank.gameObject);
        tank.SetStatic();
        // The human is mutated, mid-reload, turned toward the tank and has seen it, and the tank
        // is made static, before both go back to the pool.
        GamePoolManager.Instance.Despawn(human.transform);
        GamePoolManager.Instance.Despawn(tank.transform);

        Assert.Same(human, Human(0));
        Assert.Same(tank, Tank(-3));
        // Both respawns reuse the pooled objects; 0.6 s later none of the old state shows: facing
        // right, 6 rounds, an idle weapon, no mutation, and no alert relayed to the bystander.
        Run(0.6f);
        Assert.False(FacesLeft(human));
        Assert.Equal(6, human.Weapon.Ammo);
        Assert.Equal(WeaponState.Idle, human.Weapon.State);
        Assert.Equal(MutationType.None, human.Mutation.EffectType);
        Assert.Equal(BehaviourState.Idle, human.State);
        Assert.Equal(BehaviourState.Idle, bystander.State);
        Assert.True(tank.SensesEnabled);
        Assert.True(tank.Vision.gameObject.activeSelf);
    }

    [Fact]
    public void MutatingAHumanRunsOneMutationAtATime()
    {
        var human = Human(0);
        human.Mutate(new RunnerMutation());
        // A second mutation while the runner one is active is ignored, so Run stays the effect
        // type.
        human.Mutate(new BoomerMutation());
        Assert.Equal(MutationType.Run, human.Mutation.EffectType);
    }
}
