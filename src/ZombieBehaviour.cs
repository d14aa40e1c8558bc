/*
 * Base behaviour for zombies. It tags itself Zombie on creation, takes the closest human it sees
 * as its target, and each frame stops, attacks and grabs a target within attack range. It also
 * carries the zombie's mutations: ApplyMutationEffect sends each mutation type to a virtual hook
 * for subclasses, while sacrifice, explosion and static mode are handled here. The pending
 * explosion tween is kept in a field so that the pooled reset can kill it.
 */
using DG.Tweening;
using UnityEngine;

public abstract class ZombieBehaviour : CharacterBehaviour
{
    public float ExplodeDelay = 1;
    public SpitMutation SpitMutation;
    private Tween explosion;

    public ZombieAnimationController ZombieAnimation => AnimationController as ZombieAnimationController;
    public bool IsStatic { get; private set; }
    public bool Exploding { get; private set; }
    public bool Decelerating { get; set; }
    public float DefaultAttackRange { get; set; }

    protected override void OnCreate()
    {
        base.OnCreate();
        // Subclasses add their own setup through OnAwake, which runs after the base creation.
        OnAwake();
    }

    protected virtual void OnAwake() => Tags.AddTags(Tag.Zombie);

    /// <summary>A target in attack range is stopped for, attacked and grabbed.</summary>
    private void Update()
    {
        var target = Attacker.Target;
        // Nothing happens without a target, when the Attacker targets itself, outside the Aiming
        // state, when the behaviour can't attack, or when the target is farther than AttackRange.
        if (target == null || Attacker.IsSelfAttack() || Attacker.State != AttackerState.Aiming || !CanAttack()
            || Vector3.Distance(target.position, transform.position) > Attacker.AttackRange) return;
        // Stop(false) halts the zombie without calling OnSpeedChange.
        Mover.Stop(false);
        Attacker.StartAttack();
        target.GetComponent<CharacterBehaviour>().OnGrabbed(transform);
    }

    /// <summary>A zombie takes the closest human it sees as its target, but not in the middle of an attack.</summary>
    public override void OnVision(GameObject target)
    {
        // Only humans are taken, and only when closer than the current target; a zombie in the
        // middle of an attack, or finishing one, keeps its target.
        if (target.GetComponent<HumanBehaviour>() != null && Attacker.IsCloserThanCurrentTarget(target.transform)
            && Attacker.State != AttackerState.Attacking && Attacker.State != AttackerState.FinishAttack)
            Attacker.SetTarget(target.transform);
    }

    public void Unfreeze() => Freeze(false);

    /// <summary>The zombie gives its DNA and dies.</summary>
    public void Sacrifice(int dnaGain)
    {
        // The DNA is credited before the kill.
        MutationSelector.Instance.GainDna(dnaGain);
        Health.Kill(null, DamageType.None, true);
    }

    /// <summary>Warns the characters around that the zombie is about to explode.</summary>
    public void AlertExplosion(BoomerMutation mutation)
    {
        // Each other character within Radius, measured between positions, is warned. Example: with
        // Radius 3, a character 3 units away is warned and one 3.1 units away is not.
        foreach (var character in FindObjectsOfType<Character>())
            if (character.gameObject != gameObject && Vector3.Distance(character.transform.position, transform.position) <= mutation.Radius)
                character.Behaviour.WillExplodeNearby(transform.position, mutation.Radius);
    }

    /// <summary>After the delay the explosion is spawned where the zombie stands, and the zombie dies.</summary>
    public void Explode(PrefabAsset explosion)
    {
        Exploding = true;
        Mover.Stop(false);
        // Killing this tween before the delay ends prevents both the spawn and the death.
        this.explosion = Timer.DelayedCall(ExplodeDelay, () =>
        {
            // The position is read when the delay ends, not when Explode was called.
            explosion.CreateGameObject(null, transform.position, true);
            Health.Kill(null, DamageType.Boomer, true);
        });
    }

    public virtual void OnSpawn(Parameters param) { }
    public virtual void AfterHitGround() { }
    public virtual void StopJump() => Mutation.CancelEffect();
    public virtual void ApplyScreamerEffect(ScreamerMutation mutation) { }
    public virtual void ApplySacrificeEffect(SacrificeMutation mutation) { }
    public virtual void ApplyBoomerEffect(BoomerMutation mutation) { }
    public virtual void ApplyRunnerEffect(RunnerMutation mutation) { }
    public virtual void CancelRunnerEffect() { }

    public virtual void SetStatic()
    {
        IsStatic = true;
        // Static means frozen, without senses and ignored by attackers; UnsetStatic clears only
        // the flag.
        Freeze(true);
        EnableSenses(false);
        IgnoredByAttacker(true);
    }

    public virtual void UnsetStatic() => IsStatic = false;

    public override void ApplyMutationEffect(CharacterMutation mutation)
    {
        // Mutation types without a case here, such as TankMutation or SpitMutation, have no
        // effect.
        switch (mutation)
        {
            case ScreamerMutation screamer: ApplyScreamerEffect(screamer); break;
            case SacrificeMutation sacrifice: ApplySacrificeEffect(sacrifice); break;
            case BoomerMutation boomer: ApplyBoomerEffect(boomer); break;
            case RunnerMutation runner: ApplyRunnerEffect(runner); break;
        }
    }

    public override void CancelMutationEffect()
    {
        // Only the run effect has an undo hook; other effect types are left alone.
        if (Mutation.EffectType == MutationType.Run) CancelRunnerEffect();
    }

    protected class ResetZombieBehaviour : ResetCharacterBehaviour
    {
        /// <summary>
        /// Resets a pooled zombie. The pending explosion is killed without completing, so it
        /// neither spawns nor kills, and the exploding and static flags and the senses are
        /// restored.
        /// </summary>
        public override void Reset(BaseComponent component)
        {
            base.Reset(component);
            var zombie = (ZombieBehaviour)component;
            TweenExtensions.Kill(zombie.explosion);
            zombie.Exploding = false;
            zombie.IsStatic = false;
            zombie.EnableSenses(true);
        }
    }
}
