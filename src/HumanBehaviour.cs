/*
 * Drives a human character's behaviour state machine as a Unity component. Each frame, unless
 * frozen, Update runs the update method matching the current State. It then returns the over-time
 * alert effect to the pool once its relay timer completes, and clears the weapon's visible target.
 * Initialize and OnCreate cache the shared HumanAsset and the human animation controller.
 * OnGameObjectDeserialized re-applies the deserialized stats through their setters. SetActive
 * keeps the end-game kill-human condition in step with the component's enabled flag and toggles
 * senses, selection, the capsule and the animation together.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[SerializeInEditor("Behaviour", isAsset: true, isPrefabMember: false)]
[RequireComponent(typeof(HumanAnimationController))]
public partial class HumanBehaviour : CharacterBehaviour
{
    [SerializeField] private Transform oneshotAlerter;
    [Range(0, 1)]
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public float AlertRelayRatio;
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public bool RelayAlertOverTime;
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public bool VisionFollowTarget;
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public HumanAttitude Attitude;
    [SerializeField] [SerializeInEditor(isAsset: true, isPrefabMember: false)] private Transform continuousAlerter;
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] private AlertEffect alerter;

    /// <summary>
    /// Nullable so that having no alert position can be told apart from a real position;
    /// AlertPosition exposes it read-only.
    /// </summary>
    private Vector3? alertPosition;
    [SerializeField, SerializeInEditor(isAsset: true, isPrefabMember: false)] private bool cornered;

    public Timer FleeChangeDirection;
    public Timer AlertedTimer;
    public Timer AlertRelayTimer;
    public Timer IgnoreHumanAlertTimer;
    public Timer FleeingTimer;
    public Timer ScaredTimer;
    public Timer FlipTimer;
    public Timer ScreamedTimer;
    public Timer TargetLostTimer;

    [SerializeInEditor("Random Flip")] public bool RandomFlip;
    public Range FlipTimeRange;
    public Range IdleChangeTimeRange;
    [SerializeInEditor("Random Flip Seed")] public int RandomFlipSeed;
    [SerializeInEditor("Invert Rise Direction")] public bool InvertRiseDirection;
    [SerializeInEditor("Scared On Alert")] public bool SetScaredOnAlert;
    [SerializeInEditor("Is Vip")] public bool IsVip;
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public bool IsContaminable;
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public bool ResistScream;

    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public bool AllowMultipleAttackers;
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public bool InvincibleOnAttack;
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public bool IgnoreDamages;
    [SerializeInEditor(isAsset: true, isPrefabMember: false)] public bool FleeBeforeZombieExplode;
    
    private Transform previousDanger;
    private Tween aimDeviation, aimToward;
    private float previousDeviationAngle;
    private bool fleeingExplosion;
    private Parameters lastDamages;
    public HumanAsset SharedAsset { get; private set; }
    public HumanAnimationController HumanAnimation { get; private set; }
    public Stopper Stopper => Character.Components.Stopper;
    public Patroller Patroller => Character.Components.Patroller;
    public Interact Interact => Character.Components.Interact;
    public Trigger AlertZone => Character.Components.AlertZone;
    public AlertReporter AlertReporter => Character.Components.AlertReporter;
    public PhysicObjectThrower PhysicObjectThrower => Character.Components.PhysicObjectThrower;

    public Vector3? AlertPosition => alertPosition;
    public bool WasMoving { get; private set; }

    public override void Initialize()
    {
        // The base initialisation is skipped when CanExecute is false, but SharedAsset is assigned
        // either way; the as cast leaves it null if the asset is not a HumanAsset.
        if (CanExecute) base.Initialize();
        SharedAsset = Asset.Asset as HumanAsset;
    }

    public override void OnGameObjectDeserialized()
    {
        if (this.IsVip)
        {
            this.Tags.AddTags(Tag.Vip);
        }
        else
        {
            this.Tags.RemoveTags(Tag.Vip);
        }
        if (IsInvincible)
        {
            this.Health.SetInvincible(true);
        }
        else
        {
            this.Health.SetInvincible(false);
        }
        // Assigning each property to itself runs its setter with the deserialized value, so
        // anything the setter applies beyond storing the value takes effect after loading.
        this.HealthValue = this.HealthValue;
        // A deserialized health of zero or below (anything up to 0.001) is raised to 0.001 and the
        // character is then killed with fall damage. For example, a saved 0 becomes 0.001 and Kill
        // is called.
        if (this.HealthValue <= 0.001f)
        {
            this.HealthValue = 0.001f;
            this.Health.Kill(null, DamageType.Fall, true, null);
        }
        this.MaximumFallHeight = this.MaximumFallHeight;
        this.MaxVelocity = this.MaxVelocity;
        this.AttackFrequency = this.AttackFrequency;
        this.HitMulti = this.HitMulti;
        this.MaxTargets = this.MaxTargets;
        this.VisionDistance = this.VisionDistance;
        this.AimRange = this.AimRange;
        this.AttackRange = this.AttackRange;
        this.Damage = this.Damage;
        this.DamageType = this.DamageType;
        this.DamageRange = this.DamageRange;
        this.IsInvincible = this.IsInvincible;
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        // HumanAnimation is null if the animation controller is not a HumanAnimationController.
        HumanAnimation = AnimationController as HumanAnimationController;
    }

    private void OnPaint()
    {
        // The integer overload of Random.Range excludes its upper bound, so the seed falls in
        // -10000 to 9999.
        RandomFlipSeed = UnityEngine.Random.Range(-10000, 10000);
    }

    private void OnSpawned()
    {
        Freeze(false);
        // Spawning unfreezes the character and adds it to the kill-human end condition.
        ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Add(this);
    }

    public override void SetIdle()
    {
        base.SetIdle();
        // After the base idle setup, aiming tweens, the current action and every timer are stopped
        // so that no earlier state work carries into idle.
        StopAimTweens();
        StopCurrentAction();
        StopAllTimers();
    }

    public override void SetActive(bool active)
    {
        // The enabled flag is checked before it is changed, so the condition list changes only on
        // a real transition, and calling SetActive twice with the same value adds or removes
        // nothing twice.
        if (active)
        {
            if (!base.enabled)
            {
                ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Add(this);
            }
        }
        else if (base.enabled)
        {
            ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Remove(this);
        }

        EnableSenses(active);
        EnableSelection(active);
        Capsule.enabled = active;
        base.enabled = active;

        // Movement is stopped only when deactivating; activating leaves the mover as it is.
        if (!active) Mover.Stop(false);

        HumanAnimation.SetActive(active);
    }

    public override void InitializeDefaultSpeed()
    {
        // Without a Mover, DefaultSpeed keeps its previous value.
        if (Mover != null) DefaultSpeed = MoveSpeed.Walk;
    }

    /// <summary>
    /// The override is empty, so mutation starts trigger nothing for humans.
    /// </summary>
    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation) { }

    void Update()
    {
        // While frozen, both the state update and the alert release are skipped, but the weapon's
        // visible target is still cleared below.
        if (!Frozen)
        {
            switch (State)
            {
                case BehaviourState.Idle:
                    UpdateIdleState();
                    break;

                case BehaviourState.Alerted:
                    UpdateAlertedState();
                    break;

                case BehaviourState.Fleeing:
                    UpdateFleeingState();
                    break;

                case BehaviourState.Charging:
                    UpdateChargingState();
                    break;

                case BehaviourState.Attacked:
                    UpdateAttackedState();
                    break;

                case BehaviourState.Scared:
                    UpdateScaredState();
                    break;

                case BehaviourState.Screamed:
                    UpdateScreamState();
                    break;
            }

            // With over-time relaying, a completed relay timer sends the alert effect back to the
            // pool and drops the reference.
            if (RelayAlertOverTime && AlertRelayTimer.IsComplete())
            {
                ComponentSingleton<GamePoolManager>.Instance.Despawn(alerter.transform);
                alerter = null;
            }
        }

        Weapon.RemoveVisibleTarget();
    }
}
