/*
 * Keeps one target and moves an attack through a state cycle: SetTarget starts aiming; Update
 * promotes it to Aiming, or drops it and tells the behaviour when the target goes away.
 * StartAttack runs two timed phases, Attacking then FinishAttack, each 0.5 / AttackFrequency
 * seconds long, and calls OnAttackHit and then OnAttackStop as each phase completes. The actual
 * damage is dealt by AttackHit, which the behaviour calls, to one target or to a cluster of nearby
 * characters.
 */
using System.Linq;
using UnityEngine;

/// <summary>Holds the character's target and runs its attack cycle, paced by AttackFrequency.</summary>
public class Attacker : MonoBehaviour
{
    /// <summary>
    /// Each attack phase lasts 0.5 / AttackFrequency seconds: at 1 the hit lands 0.5 s after the
    /// start and the attack ends 0.5 s later; at 2 each phase takes 0.25 s.
    /// </summary>
    public float AttackFrequency = 1;
    public bool HitMultipleTargets;
    public int MaxTargets = 1;
    public float AttackRange = 1.5f;
    public float AimRange = 8;
    public float Damage = 10;
    public DamageType DamageType = DamageType.Melee;
    public float DamageRange = 1;
    private Timer phase;

    public Transform Target { get; private set; }
    public Transform SelfTarget => transform;
    public bool Targeting { get; set; }
    public AttackerState State { get; private set; }

    private CharacterBehaviour Behaviour => GetComponent<CharacterBehaviour>();

    private void Update()
    {
        // A target that is gone, dead or out of aim range is lost, and a dead attacker holds none; aiming without a target tells the behaviour.
        if (Target != null && (!Target.gameObject.activeInHierarchy || IsDead(Target) || IsDead(transform) || Distance(Target) > AimRange)) Target = null;
        if ((State == AttackerState.StartAiming || State == AttackerState.Aiming) && Target == null)
        {
            Targeting = false;
            Behaviour.OnTargetLost();
            // Target is checked again because OnTargetLost may already have called SetTarget,
            // which sets StartAiming with a new target that must not be wiped out.
            if (Target == null) State = AttackerState.None;
            return;
        }
        if (State == AttackerState.StartAiming) State = AttackerState.Aiming;
        // Nothing advances until the running phase timer completes, so Attacking and FinishAttack
        // each last a full phase.
        if (!phase.IsComplete()) return;
        if (State == AttackerState.Attacking)
        {
            State = AttackerState.FinishAttack;
            phase.Start(0.5f / AttackFrequency);
            Behaviour.OnAttackHit();
        }
        else if (State == AttackerState.FinishAttack)
        {
            State = AttackerState.None;
            Behaviour.OnAttackStop();
        }
    }

    public bool HasTarget() => Target != null;
    public bool IsSelfAttack() => Target == SelfTarget;
    /// <summary>
    /// The sign of the x offset times the facing x: facing right (right.x = 1), a target 2 units to
    /// the left gives -2 and is behind. The same x counts as in front.
    /// </summary>
    public bool IsInFront(Transform target) => (target.position.x - transform.position.x) * transform.right.x >= 0;
    public bool IsCloserThanCurrentTarget(Transform target) => Target == null || Distance(target) < Distance(Target);

    public void SetTarget(Transform target)
    {
        // A target flagged IsIgnoredByAttacker or already dead is refused silently; the current
        // target and state stay as they were.
        if (target.GetComponent<CharacterBehaviour>()?.IsIgnoredByAttacker == true || IsDead(target)) return;
        Target = target;
        Targeting = true;
        State = AttackerState.StartAiming;
        Behaviour.OnTargetAcquired();
    }

    public void RemoveTarget()
    {
        Target = null;
        Targeting = false;
        // Only the aiming states are cleared, so an attack that is in progress still runs its
        // remaining phases and their callbacks.
        if (State == AttackerState.StartAiming || State == AttackerState.Aiming) State = AttackerState.None;
    }

    public void Aim() => State = AttackerState.Aiming;

    public void StartAttack()
    {
        State = AttackerState.Attacking;
        phase.Start(0.5f / AttackFrequency);
        Behaviour.OnAttackStart();
        Behaviour.OnAttack();
    }

    /// <summary>Damages the target, and with HitMultipleTargets up to MaxTargets characters within DamageRange of it.</summary>
    public void AttackHit()
    {
        if (Target == null) return;
        // In multi-target mode, every character within DamageRange of the target is a candidate,
        // the attacker itself excluded. The target, at distance 0, sorts first. With MaxTargets 1,
        // only it is hit; with 3, the two nearest others are hit as well.
        var targets = !HitMultipleTargets ? new[] { Target } : FindObjectsOfType<Character>()
            .Select(c => c.transform).Where(t => t != transform && Vector3.Distance(t.position, Target.position) <= DamageRange)
            .OrderBy(t => Vector3.Distance(t.position, Target.position)).Take(MaxTargets).ToArray();
        foreach (var target in targets) ApplyDamage(target, Damage, 0);
    }

    /// <summary>
    /// A target without a Health component takes no damage.
    /// </summary>
    public void ApplyDamage(Transform target, float damage, int hit) => target.GetComponent<Health>()?.TakeDamage(damage, transform, DamageType);

    private static bool IsDead(Transform target) => target.GetComponent<Health>()?.IsDead == true;

    private float Distance(Transform target) => Vector3.Distance(target.position, transform.position);
}
