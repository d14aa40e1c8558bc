/*
 * Checks the rules by which a human picks its reaction to alerts, dangers, blocked flights, hits
 * and death. Each test spawns humans and tanks through the World helpers, the number being the x
 * position and the named pairs level settings, then calls the human's handlers directly and reads
 * back its State, its mover's speed and its facing. Run advances the clock so timed steps, such as
 * the ignore window or a recovery, can finish. Several humans often share one test, each at its
 * own x.
 */
using UnityEngine;
using Xunit;

public class HumanRules : World
{
    [Fact]
    public void RelayedAlertsShrinkByTheRatioAndStopAtHalfAUnit()
    {
        var source = Human(10);
        var relay = Human(0, ("AlertRelayRatio", 0.5f));
        // An alert of radius 4 relayed at ratio 0.5 gives the relay's AlertEffect a radius of 4 ×
        // 0.5 = 2.
        relay.OnAlert(source.gameObject, source.transform.position, 4);
        Assert.Equal(2, relay.AlertZone.GetComponentInChildren<AlertEffect>().AlertRadius);

        var quiet = Human(20, ("AlertRelayRatio", 0.5f));
        // Radius 1 at the same ratio would relay only 0.5; the human still starts its alert, but
        // the asserts expect no AlertEffect under its alert zone.
        quiet.OnAlert(source.gameObject, source.transform.position, 1);
        Assert.Equal(BehaviourState.StartAlert, quiet.State);
        Assert.Null(quiet.AlertZone.GetComponentInChildren<AlertEffect>());
    }

    [Fact]
    public void AfterAnAlertOnlyEnemiesAlertUntilTheIgnoreTimeIsOver()
    {
        var tank = Tank(-3);
        var human = Human(0);
        var other = Human(3);
        // Ending an alert opens a window in which an alert from another human leaves this one
        // Idle, while an alert from the tank still starts one.
        human.OnAlertEnd();
        human.OnAlert(other.gameObject, other.transform.position, 4);
        Assert.Equal(BehaviourState.Idle, human.State);
        human.OnAlert(tank.gameObject, tank.transform.position, 4);
        Assert.Equal(BehaviourState.StartAlert, human.State);

        var later = Human(30);
        later.OnAlertEnd();
        // Run(3.1f) outlasts that window, so the same human source now starts an alert.
        Run(3.1f);
        later.OnAlert(other.gameObject, other.transform.position, 4);
        Assert.Equal(BehaviourState.StartAlert, later.State);
    }

    [Fact]
    public void ScaredOnAlertSneakyAndHarmlessSourcesChangeTheReaction()
    {
        var tank = Tank(-3);
        // The "Scared On Alert" setting turns a tank's alert into Scared instead of StartAlert.
        var scared = Human(0, ("Scared On Alert", true));
        scared.OnAlert(tank.gameObject, tank.transform.position, 4);
        Assert.Equal(BehaviourState.Scared, scared.State);

        // Humans start facing right, so once the tank at -3 is Sneaky, the human at 10 has its
        // back to it and stays Idle, while the one at -10 faces it and alerts.
        tank.Tags.AddTags(Tag.Sneaky);
        var facingAway = Human(10);
        facingAway.OnAlert(tank.gameObject, tank.transform.position, 4);
        Assert.Equal(BehaviourState.Idle, facingAway.State);
        var facing = Human(-10);
        facing.OnAlert(tank.gameObject, tank.transform.position, 4);
        Assert.Equal(BehaviourState.StartAlert, facing.State);

        // A game object holding only Tags marked NoDanger is reported as a danger but leaves the
        // human Idle.
        var crate = new GameObject("Crate").AddComponent<Tags>();
        crate.AddTags(Tag.NoDanger);
        facingAway.OnDanger(crate.gameObject);
        Assert.Equal(BehaviourState.Idle, facingAway.State);
    }

    [Fact]
    public void HumansRunToLookAtOrIgnoreAnAlertByAttitude()
    {
        var tank = Tank(-5);
        var runner = Human(0, ("Attitude", "Alert"));
        var looker = Human(0, ("Attitude", "Neutral"));
        var stayer = Human(0, ("Attitude", "Coward"));
        // Alerted from radius 0.4, after 0.55 s the Alert attitude runs left toward the tank at
        // -5, Neutral only turns left, and Coward keeps facing right in Alerted.
        foreach (var human in new[] { runner, looker, stayer }) human.OnAlert(tank.gameObject, tank.transform.position, 0.4f);
        Run(0.55f);
        Assert.Equal(MoveSpeed.Run, runner.Mover.CurrentSpeed);
        Assert.True(FacesLeft(runner));
        Assert.Equal(MoveSpeed.None, looker.Mover.CurrentSpeed);
        Assert.True(FacesLeft(looker));
        Assert.False(FacesLeft(stayer));
        Assert.Equal(BehaviourState.Alerted, stayer.State);
    }

    [Fact]
    public void ABlockedFleeCornersTheHuman()
    {
        var danger = new Vector3(-3, 0);
        var coward = Human(0, ("Attitude", "Fearfull"));
        coward.Flee(danger);
        // OnStuck during a Fearfull flight from -3 leaves the human Scared, turned back toward the
        // danger and standing; 2.1 s later it is Alerted again.
        coward.OnStuck();
        Assert.Equal(BehaviourState.Scared, coward.State);
        Assert.True(FacesLeft(coward));
        Assert.Equal(MoveSpeed.None, coward.Mover.CurrentSpeed);
        Run(2.1f);
        Assert.Equal(BehaviourState.Alerted, coward.State);

        var soldier = Human(10);
        soldier.Flee(danger);
        // A default-attitude human that meets a ledge while fleeing drops to Alerted rather than
        // Scared.
        soldier.OnImminentFall();
        Assert.Equal(BehaviourState.Alerted, soldier.State);

        var turning = Human(20, ("Attitude", "Fearfull"));
        // Fleeing from 23 and then from 17 puts danger on both sides of the human at 20, which the
        // asserts expect to end in Scared and standing still.
        turning.Flee(new Vector3(23, 0));
        turning.Flee(new Vector3(17, 0));
        Assert.Equal(BehaviourState.Scared, turning.State);
        Assert.Equal(MoveSpeed.None, turning.Mover.CurrentSpeed);

        var idle = Human(30);
        // OnStuck with no flight only turns the human round, from its starting right to the left,
        // and keeps it Idle.
        idle.OnStuck();
        Assert.True(FacesLeft(idle));
        Assert.Equal(BehaviourState.Idle, idle.State);
    }

    [Fact]
    public void CorneredHumansFaceTheThreatRunPastAnExplosionOrPanicWhenEmpty()
    {
        var danger = new Vector3(-3, 0);
        // With "cornered" set, a flee from -3 becomes standing Idle while facing the danger.
        var soldier = Human(0, ("cornered", true));
        soldier.Flee(danger);
        Assert.True(FacesLeft(soldier));
        Assert.Equal(BehaviourState.Idle, soldier.State);
        Assert.Equal(MoveSpeed.None, soldier.Mover.CurrentSpeed);

        var runner = Human(10, ("cornered", true), ("FleeBeforeZombieExplode", true));
        // FleeBeforeZombieExplode wins over cornered: the human at 10 runs left, toward the danger
        // at 7 rather than away from it.
        runner.Flee(new Vector3(7, 0));
        Assert.Equal(BehaviourState.Fleeing, runner.State);
        Assert.True(FacesLeft(runner));
        Assert.Equal(MoveSpeed.Run, runner.Mover.CurrentSpeed);

        var coward = Human(20, ("cornered", true), ("Attitude", "Fearfull"));
        coward.Flee(danger);
        Assert.Equal(BehaviourState.Idle, coward.State);
        // A cornered Fearfull human stays Idle while its weapon has ammo; with Ammo 0 and the
        // weapon idled, the same flee gives Scared.
        coward.Weapon.Ammo = 0;
        coward.Weapon.Idle(false);
        coward.Flee(danger);
        Assert.Equal(BehaviourState.Scared, coward.State);
    }

    [Fact]
    public void DamageTypesDecideTheReactionToAHit()
    {
        var tank = Tank(-3);
        var stunned = Human(0);
        // DamageType.None from the tank still leaves the human Attacked.
        stunned.OnDamage(Hit(DamageType.None, tank));
        Assert.Equal(BehaviourState.Attacked, stunned.State);

        var blasted = Human(10);
        // With the NoForce tag, an explosion hit leaves the walking human stopped and Alerted.
        blasted.Tags.AddTags(Tag.NoForce);
        blasted.Mover.Move(MoveSpeed.Walk);
        blasted.OnDamage(Hit(DamageType.Explosion, tank));
        Assert.Equal(BehaviourState.Alerted, blasted.State);
        Assert.Equal(MoveSpeed.None, blasted.Mover.CurrentSpeed);

        var burnt = Human(20);
        // Fire makes the human Sprint, Spit changes nothing, and IgnoreDamages keeps a melee hit
        // from taking the human out of Idle.
        burnt.OnDamage(Hit(DamageType.Fire, tank));
        Assert.Equal(MoveSpeed.Sprint, burnt.Mover.CurrentSpeed);

        var spat = Human(30);
        spat.OnDamage(Hit(DamageType.Spit, tank));
        Assert.Equal(BehaviourState.Idle, spat.State);

        var tough = Human(40, ("IgnoreDamages", true));
        tough.OnDamage(Hit(DamageType.Melee, tank));
        Assert.Equal(BehaviourState.Idle, tough.State);
    }

    [Fact]
    public void ToxicDamageMakesNeutralAndCowardlyHumansFleeWhenItEnds()
    {
        var tank = Tank(-3);
        var neutral = Human(0, ("Attitude", "Neutral"));
        var coward = Human(10, ("Attitude", "Coward"));
        var soldier = Human(20);
        foreach (var human in new[] { neutral, coward, soldier })
        {
            // Each human takes Contamination and the damage ends at once; what follows depends on
            // Attitude: Neutral runs while Alerted, Coward flees, and the default stays Alerted in
            // place.
            human.OnDamage(Hit(DamageType.Contamination, tank));
            human.OnDamageEnd();
        }
        Assert.Equal(BehaviourState.Alerted, neutral.State);
        Assert.Equal(MoveSpeed.Run, neutral.Mover.CurrentSpeed);
        Assert.Equal(BehaviourState.Fleeing, coward.State);
        Assert.Equal(BehaviourState.Alerted, soldier.State);
        Assert.Equal(MoveSpeed.None, soldier.Mover.CurrentSpeed);
    }

    [Fact]
    public void RisingDependsOnTheLevelAndTheDamageType()
    {
        // Kills a fresh human at x = 0 with the given damage type and returns it, so RiseOnDeath
        // can be read.
        HumanBehaviour Killed(DamageType type)
        {
            var human = Human(0);
            human.Health.Kill(null, type, true);
            return human;
        }
        // A bite rises by default and a fall does not; once the level's AllowRiseFromTheDead is
        // set, a fall rises too, but fire still does not.
        Assert.True(Killed(DamageType.Bite).RiseOnDeath);
        Assert.False(Killed(DamageType.Fall).RiseOnDeath);
        LevelSettings.Instance.AllowRiseFromTheDead = true;
        Assert.True(Killed(DamageType.Fall).RiseOnDeath);
        Assert.False(Killed(DamageType.Fire).RiseOnDeath);
    }

    [Fact]
    public void AnAlertedHumanFleesADangerUnlessAMeleeAttackCannotLetGo()
    {
        var tank = Tank(-3);
        var ranged = Human(0, ("Damage Type", "Fire"));
        var melee = Human(10, ("Damage Type", "Melee"));
        foreach (var human in new[] { ranged, melee })
        {
            // With the weapon reloading and the alert continued, a danger makes the Fire human
            // flee, while the Melee one stays Alerted.
            human.Weapon.StartReload();
            human.ContinueAlert();
            human.OnDanger(tank.gameObject);
        }
        Assert.Equal(BehaviourState.Fleeing, ranged.State);
        Assert.Equal(BehaviourState.Alerted, melee.State);
    }

    [Fact]
    public void MissingSourcesAreIgnored()
    {
        var human = Human(0);
        // Null sources for every sense handler must leave the human Idle and the sound manager's
        // alert level at 0.
        human.OnDanger(null);
        human.OnAlert(null);
        human.OnVision(null);
        human.OnInteractNearby(null);
        Assert.Equal(BehaviourState.Idle, human.State);
        Assert.Equal(0, GameSoundManager.Instance.AlertLevel);
    }
}
