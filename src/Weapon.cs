/*
 * Drives a human's gun as a state machine (Idle, Aiming, Firing, Empty, Reloading) through the
 * Attacker on the same object. SetTarget, Aim and ForceAim start aiming, which starts the aim
 * timer. Each Update finishes a pending reload, turns AllowAttack back on when the aim timer ends,
 * and starts an attack once an aimed target is in attack range. AttackHit spends a round and
 * reports an empty magazine; StartReload runs the reload timer, after which the ammo refills and
 * the behaviour is told.
 */
using System;
using UnityEngine;

/// <summary>The human's gun: aims at the Attacker's target, fires one round an attack cycle, and reloads.</summary>
[RequireComponent(typeof(Attacker))]
public class Weapon : MonoBehaviour
{
    public ReloadType ReloadType;
    public int MagazineSize = 6;
    public int Ammo = 6;
    public float ReloadTime = 1.5f;
    public float AimTime = 0.3f;
    public float MovingAttackRange = 4;
    /// <summary>
    /// Timer is a struct, so these fields are advanced in place by calling IsComplete on them.
    /// </summary>
    private Timer reload, aim;
    private Transform visibleTarget;
    private bool forcedAim;

    public WeaponState State { get; private set; }
    public Attacker Attack => GetComponent<Attacker>();
    public bool AllowAttack { get; set; } = true;
    /// <summary>
    /// Zero or less counts as empty.
    /// </summary>
    public bool IsEmpty => Ammo <= 0;

    private CharacterBehaviour Behaviour => GetComponent<CharacterBehaviour>();

    private void Update()
    {
        // IsComplete is true only once, so each reload refills once. Example: ReloadTime 1.5
        // started at 10 s refills Ammo to MagazineSize on the first frame at or after 11.5 s.
        if (State == WeaponState.Reloading && reload.IsComplete())
        {
            Ammo = MagazineSize;
            State = WeaponState.Idle;
            Behaviour.OnReloaded();
        }
        // Shooting waits for the aim to settle.
        if (State == WeaponState.Aiming && !AllowAttack && aim.IsComplete()) AllowAttack = true;
        // Firing needs every gate: the weapon aiming and allowed, the Attacker targeting and in
        // its Aiming state, the target within AttackRange, and the behaviour able to attack. The
        // weapon then stays Firing until a later call changes its state.
        if (State == WeaponState.Aiming && AllowAttack && Attack.Targeting && Attack.State == AttackerState.Aiming
            && IsInAttackRange(Attack.Target) && Behaviour.CanAttack())
        {
            State = WeaponState.Firing;
            Attack.StartAttack();
        }
    }

    public void SetVisibleTarget(Transform target) => visibleTarget = target;
    public bool HasVisibleTarget() => visibleTarget != null;
    public void RemoveVisibleTarget() => visibleTarget = null;

    public bool HasTarget() => Attack.HasTarget();
    public bool IsTarget(Transform target) => Attack.Target == target;
    public void RemoveTarget() => Attack.RemoveTarget();
    public bool CloserThanCurrentTarget(Transform target, bool inAimRange) => Attack.IsCloserThanCurrentTarget(target) && (!inAimRange || IsInAimRange(target));

    /// <summary>Aims only at a target the Attacker takes (a dead one it refuses).</summary>
    public void SetTarget(Transform target)
    {
        Attack.SetTarget(target);
        // IsTarget checks whether the Attacker actually took the target.
        if (IsTarget(target)) StartAiming();
    }

    /// <summary>Aims again after an attack or a reload; with nothing to aim at the weapon goes idle.</summary>
    public void Aim()
    {
        // A reload in progress is left to finish; Update then sets Idle and notifies the
        // behaviour.
        if (State == WeaponState.Reloading) return;
        Attack.Aim();
        // Forced aim keeps the weapon aiming even when it has no target.
        if (HasTarget() || forcedAim) StartAiming();
        else Idle(true);
    }

    public void ForceAim()
    {
        forcedAim = true;
        StartAiming();
    }

    public void StopForceAim() => forcedAim = false;

    /// <summary>Back to idle; the behaviour hears of it only when the weapon was aiming.</summary>
    public void Idle(bool notify)
    {
        bool wasAiming = State == WeaponState.Aiming;
        // With no ammo the weapon settles as Empty rather than Idle, and forced aim always ends.
        State = IsEmpty ? WeaponState.Empty : WeaponState.Idle;
        forcedAim = false;
        if (notify && wasAiming) Behaviour.OnStopAiming();
    }

    public void AttackHit()
    {
        // The round is spent before the hit is applied. Example: Ammo 1 becomes 0, so the weapon
        // turns Empty and tells the behaviour.
        Ammo--;
        Attack.AttackHit();
        if (!IsEmpty) return;
        State = WeaponState.Empty;
        Behaviour.OnMagazineEmpty();
    }

    public void StartReload()
    {
        State = WeaponState.Reloading;
        // Ammo refills only when Update sees this timer complete.
        reload.Start(ReloadTime);
    }

    /// <summary>
    /// Ranges use the straight-line distance between positions and include the limit: a target 4
    /// away with AttackRange 4 is in range.
    /// </summary>
    public bool IsInAttackRange(Transform target) => Distance(target) <= Attack.AttackRange;
    public bool IsInAimRange(Transform target) => Distance(target) <= Attack.AimRange;
    public bool IsInMovingAttackRange(Transform target) => Distance(target) <= MovingAttackRange;
    /// <summary>
    /// A target without a Mover counts as not moving.
    /// </summary>
    public bool IsTargetMoving(Transform target) => target.GetComponent<Mover>()?.State == MoveableState.Moving;

    /// <summary>
    /// Same direction means the facing x components have the same sign; a target without a Mover
    /// gives false.
    /// </summary>
    public bool TargetHasSameDirection(Transform target) =>
        target.GetComponent<Mover>() is Mover mover && Math.Sign(mover.Orientation.x) == Math.Sign(transform.right.x);

    private void StartAiming()
    {
        // Aiming is not restarted, so repeated calls don't reset the aim timer; a reload blocks
        // aiming.
        if (State == WeaponState.Reloading || State == WeaponState.Aiming) return;
        // With no ammo the state becomes Empty, but the aim timer still starts.
        State = IsEmpty ? WeaponState.Empty : WeaponState.Aiming;
        aim.Start(AimTime);
    }

    private float Distance(Transform target) => Vector3.Distance(target.position, transform.position);
}
