/*
 * Holds a character's state and reaches each part through GetComponent on demand. Changing State
 * calls OnStateChanged, which by default plays the clip of the same name. The parts, such as
 * Attacker and Health, call back into the virtual hooks, and those are empty here, so subclasses
 * choose the reactions. ResetCharacterBehaviour saves the default speed and the maximum HP once
 * and restores those values, together with a cleared state, when a pooled character is reset.
 */
using System;
using UnityEngine;

/// <summary>The brain of a character: its state, its parts, and the events they raise.</summary>
[RequireComponent(typeof(Character), typeof(Rigidbody2D), typeof(Mover))]
[RequireComponent(typeof(Attacker), typeof(Weapon), typeof(Health))]
[RequireComponent(typeof(FallDamage), typeof(VisionCone), typeof(Climber))]
[RequireComponent(typeof(CharacterCapsule), typeof(Mutation), typeof(EndGameTarget))]
[RequireComponent(typeof(Rage), typeof(Stopper), typeof(Patroller))]
[RequireComponent(typeof(Interact), typeof(AlertReporter), typeof(PhysicObjectThrower))]
[RequireComponent(typeof(CharacterSignalProxy))]
public abstract class CharacterBehaviour : BaseBehaviour
{
    public const float MinLandingVelocity = 2.5f;
    public Tag EnemyTag = Tag.Zombie;
    [NonSerialized] public bool isNotAliveWhenAiming;
    /// <summary>
    /// The backing field of State; the reset writes to it directly, so no state change is raised
    /// and no clip is played.
    /// </summary>
    private BehaviourState state;

    public Character Character => GetComponent<Character>();
    public Mover Mover => GetComponent<Mover>();
    public Attacker Attacker => GetComponent<Attacker>();
    public Weapon Weapon => GetComponent<Weapon>();
    public Health Health => GetComponent<Health>();
    public FallDamage FallDamage => GetComponent<FallDamage>();
    public VisionCone VisionCone => GetComponent<VisionCone>();
    public Climber Climber => GetComponent<Climber>();
    public Rigidbody2D Body => GetComponent<Rigidbody2D>();
    public CharacterCapsule Capsule => GetComponent<CharacterCapsule>();
    public Behaviour Rage => GetComponent<Rage>();
    public Mutation Mutation => GetComponent<Mutation>();
    public EndGameTarget EndGameTarget => GetComponent<EndGameTarget>();
    public CharacterAnimationController AnimationController => GetComponent<CharacterAnimationController>();
    /// <summary>
    /// Vision and DangerZone are child objects that Child creates when they are missing, so these
    /// properties do not return null.
    /// </summary>
    public Trigger Vision => this.Child<Trigger>("Vision");
    public Trigger DangerZone => this.Child<Trigger>("DangerZone");

    public BehaviourState State
    {
        get => state;
        set
        {
            // Setting the current state again does nothing, so its clip is not restarted.
            if (state == value) return;
            state = value;
            OnStateChanged();
        }
    }

    /// <summary>
    /// Health.Kill sets this flag, and it blocks both CanAttack and CanMove.
    /// </summary>
    public bool Frozen { get; private set; }
    public bool SensesEnabled { get; set; } = true;
    public bool SensesIgnored { get; private set; }
    public bool SelectionEnabled { get; private set; } = true;
    public bool IsIgnoredByAttacker { get; private set; }
    public MoveSpeed DefaultSpeed { get; set; }
    public Attacker Assailant { get; set; }

    protected override void OnCreate()
    {
        base.OnCreate();
        InitializeDefaultSpeed();
    }

    public void Freeze(bool freeze) => Frozen = freeze;
    public void EnableSelection(bool enable) => SelectionEnabled = enable;
    public void IgnoredByAttacker(bool ignored) => IsIgnoredByAttacker = ignored;

    public void ApplyFallDamage(float velocity)
    {
        // Only a velocity at or above the threshold (12 by default) has an effect, and it kills by
        // force, through invincibility; a slower fall does no damage here.
        if (velocity >= FallDamage.DeathVelocityThreshold) Health.Kill(null, DamageType.Fall, true);
    }

    /// <summary>
    /// The short overload passes defaults for the deviation, alert and angle-saving options.
    /// </summary>
    public void AimToward(float angle, bool speedBased, float setAngleDuration, Action onFinish = null) =>
        AimToward(angle, speedBased, setAngleDuration, false, false, false, default, 0, false, onFinish);

    /// <summary>A step over a wall ends; one that ends without moving on drops the character.</summary>
    internal void EndStepping(bool move)
    {
        // A step that ends without moving on while Mover.Stepping is still set cancels the climb,
        // which drops the character through Mover.Fall.
        if (!move && Mover.Stepping) CancelClimb();
        Mover.Stepping = false;
        AfterStepping(move);
    }

    protected virtual void OnStateChanged() => AnimationController.OnStateChanged(State);
    protected virtual void CancelClimb() => Mover.Fall();
    public virtual void SetIdle() => State = BehaviourState.Idle;
    public virtual void SetActive(bool active) => enabled = active;
    public virtual void InitializeDefaultSpeed() { }
    public virtual void OnMutationStart(CharacterMutation mutation, bool playAnimation) => StopCurrentAction();
    public virtual void Mutate(CharacterMutation mutation) => Mutation.Mutate(mutation);
    public virtual bool CanAttack() => !Frozen;
    public virtual bool CanMove() => !Frozen && Mover.IsGrounded;
    public virtual void IgnoreSenses(bool ignored) => SensesIgnored = ignored;
    /// <summary>
    /// Stopping clears the target and aiming, but an attack that is already in progress keeps its
    /// phases, as RemoveTarget leaves them alone.
    /// </summary>
    public virtual void StopCurrentAction() => Attacker.RemoveTarget();

    public virtual void EnableSenses(bool state)
    {
        // The Vision and DangerZone children are switched with the flag, so sight and danger
        // reports stop while the senses are off.
        SensesEnabled = state;
        Vision.SetActive(state);
        DangerZone.SetActive(state);
    }

    /// <summary>A fall cuts a step short and drops the senses and the target until landing.</summary>
    public virtual void OnFall()
    {
        // The step is ended first, with no forward move, before the senses and the target are
        // dropped.
        Character.AfterStepping(false);
        IgnoredByAttacker(false);
        EnableSenses(false);
        Attacker.RemoveTarget();
    }

    public virtual void AimToward(float angle, bool speedBased, float setAngleDuration, bool playStartAim, bool playDeviations, bool keepAlerted, Range stayDeviationAngle, float deviationDuration, bool saveCurrentAngle, Action onComplete = null) { }
    public virtual void StopAiming(bool playStopAim, bool resetVision) { }
    public virtual void AfterStepping(bool move) { }
    public virtual void OnDirectionChange() { }
    public virtual void OnSpeedChange() { }
    public virtual void OnStuck() { }
    public virtual void OnImminentFall() { }
    public virtual void OnApplyForce() { }
    public virtual void OnHitGround(float velocity) { }
    public virtual void OnHitWall(Vector2 normal) { }
    public virtual void WillExplodeNearby(Vector3 position, float radius) { }
    public virtual void CanStepOverWall() => Mover.CanStepOver();
    public virtual void OnInteractNearby(GameObject interact) { }
    public virtual void OnVision(GameObject target) { }
    public virtual void OnVisionLost(GameObject target) { }
    public virtual void OnDanger(GameObject danger) { }
    public virtual void OnWakeUp(GameObject waker) { }
    public virtual void OnAlert(GameObject alert) { }
    public virtual void OnAlert(GameObject alert, Vector3 position, float radius) { }
    public virtual void OnIdle() { }
    public virtual void ApplyMutationFromBlocker(CharacterMutation mutation) { }
    public virtual void OnTargetAcquired() { }
    public virtual void OnTargetLost() { }
    public virtual void OnStopAiming() { }
    public virtual void OnTargetMissed() { }
    public virtual void OnGrabbed(Transform assailant) { }
    public virtual void OnAttackStart() { }
    public virtual void OnAttack() { }
    public virtual void OnAttackHit() { }
    public virtual void OnAttackStop() { }
    public virtual void OnReloaded() { }
    public virtual void ApplyMutationEffect(CharacterMutation mutation) { }
    public virtual void CancelMutationEffect() { }
    public virtual void OnSacrificeStart() { }
    public virtual void OnStartPatrol(bool ignoreSenses) { }
    public virtual void StartJump() { }
    public virtual void OnJump() { }
    public virtual void JumpFall() { }
    public virtual void StartSpit() { }
    public virtual void OnSpit() { }
    public virtual void StopSpit() { }
    public virtual void OnMagazineEmpty() { }
    public virtual void OnWeaponEmpty() { }
    public virtual void OnDamage(Parameters param = null) { }
    public virtual void OnDie(Parameters param = null) { }
    public virtual void Select() { }
    public virtual void DeSelect() { }
    public virtual void OnScared() { }
    public virtual void OnScreamStart(Vector3 screamPosition) { }
    public virtual void OnScreamEnd() { }

    /// <summary>Puts back what a pooled character had when it was first initialized.</summary>
    protected class ResetCharacterBehaviour : IResetComponent<BaseComponent>
    {
        private MoveSpeed defaultSpeed;
        private float maxHp;

        public virtual void Save(BaseComponent component)
        {
            var character = (CharacterBehaviour)component;
            defaultSpeed = character.DefaultSpeed;
            maxHp = character.Health.MaxHp;
        }

        public virtual void Reset(BaseComponent component)
        {
            var character = (CharacterBehaviour)component;
            character.state = BehaviourState.Idle;
            character.DefaultSpeed = defaultSpeed;
            // HP is refilled to the saved maximum, and the maximum is restored too, in case it was
            // changed while the character was in play.
            character.Health.MaxHp = character.Health.Hp = maxHp;
            character.Health.SetInvincible(false);
            character.Freeze(false);
            character.IgnoreSenses(false);
            character.IgnoredByAttacker(false);
            character.Assailant = null;
            character.Attacker.RemoveTarget();
            character.Mover.Stop(false);
            // The magazine is refilled, so a reused character starts with a full load.
            character.Weapon.Ammo = character.Weapon.MagazineSize;
            character.Weapon.Idle(false);
            character.Mutation.CancelEffect();
        }
    }
}
