/*
 * Handles the sensory events of a human character: landing after a fall, warnings of a nearby
 * explosion, interactables met while moving, and targets seen or lost. Vision drives most of it:
 * in Idle a sighting relays an alert, while in the active states it goes to HandleTarget.
 * HandleTarget then chooses by Attitude between calling AttackTarget with a computed flag and
 * fleeing. SaveMovingState records whether the character was moving, and AfterHitGround reads that
 * record and then clears it.
 */
using UnityEngine;

public partial class HumanBehaviour : CharacterBehaviour
{
    // Fix for body slightly turned on ground after standing up
    // Slight hack, since removeding walk layers from CharacterController breaks controllerHit
    public void AfterHitGround()
    {
        
        // Branches run in priority order, so a moving platform or patrol state wins over fleeing,
        // and fleeing wins over the saved moving flag.
        if (Mover.OnMovingObject)
        {
            Mover.Stop();
        }
        else if (Patroller.State == Patroller.PatrolState.Following || Patroller.State == Patroller.PatrolState.Pushed)
        {
            Patroller.OnHitGround();
        }
        else if (State == BehaviourState.Fleeing)
        {
            Mover.Move(MoveSpeed.Run);
        }
        else if (WasMoving)
        {
            Mover.Move(DefaultSpeed);
        }

        // Cleared so that a later landing resumes walking only if SaveMovingState has run again.
        WasMoving = false;
    }

    private void SaveMovingState()
    {
        // Any speed above None counts as moving.
        WasMoving = Mover.CurrentSpeed > MoveSpeed.None;
    }

    public override void WillExplodeNearby(Vector3 position, float radius)
    {

        // These guards keep a fleeing, screaming, frozen or sense-ignoring character from
        // restarting its flee at every warning.
        if (FleeBeforeZombieExplode 
            && State != BehaviourState.Fleeing
            && State != BehaviourState.Screamed 
            && !fleeingExplosion
            && !Frozen
            && !SensesIgnored)
        {
            Flee(position);
        }
    }

    public override void CanStepOverWall()
    {
        Mover.CanStepOver();
    }

    public override void OnInteractNearby(GameObject interact)
    {
        // No stopping when being grabbed or dragged down
        if (Frozen || interact == null)
        {
            return;
        }

        // Only objects tagged Interactable are considered, and nothing happens until Interact
        // reports ready.
        if (interact.GetTags().HasAny(Tag.Interactable))
        {
            if (!Interact.IsReady())
            {
                return;
            }

            BaseBehaviour interactee = Interact.GetInteractableBehaviour(interact);
            InteractableState state = Interact.GetInteractableState(interact);

            // Demo vampire door hack
            if (interactee is DoorBehaviour && state == InteractableState.Inactive)
            {
                // Stop(false) returns the speed in use, which is restored only if the door
                // interaction succeeds. A failed attempt marks the character as cornered.
                MoveSpeed moveSpeed = Mover.Stop(false); 
                if (Interact.TryInteract(interact))
                {
                    Mover.Move(moveSpeed, false); 
                }
                else
                {
                    SetCorneredOnFlee(true);
                }

                return;
            }
        }
    }

    public override void OnVision(GameObject target)
    {
        if (IsGrabbed || State == BehaviourState.StartAlert || target == null)
        {
            return;
        }

        // Restarted on every sighting, even when the state switch below does nothing.
        AlertedTimer.Start();

        Weapon.SetVisibleTarget(target.transform);

        // Participate in state if humans see enemy
        switch (State)
        {
            // An idle human passes the alert on through Character.OnAlert, using AlertRelayRadius.
            case BehaviourState.Idle:
                Character.OnAlert(target, target.transform.position, AlertRelayRadius);
                break;
            case BehaviourState.Alerted:
            case BehaviourState.Fleeing:
            case BehaviourState.Charging:
            case BehaviourState.Attacking:
                HandleTarget(target.transform);
                break;
            case BehaviourState.Scared:
                Mover.Stop(false);
                break;
        }

        UpdateVision(target.gameObject);
    }

    public override void OnVisionLost(GameObject target)
    {
        // Only losing the current attack target clears the weapon's target and re-aims; losing any
        // other target is ignored.
        if (target.transform == Attacker.Target)
        {
            Weapon.RemoveTarget();
            Weapon.Aim();
        }
    }

    public override bool CanAttack()
    {
        // A reloading weapon blocks attacks before the base checks are asked.
        return Weapon.State != WeaponState.Reloading && base.CanAttack();
    }

    private void HandleTarget(Transform target)
    {
        // Don't change target if new target outside attack or detection range
        if (!Attacker.IsCloserThanCurrentTarget(target))
        {
            return;
        }

        Patroller.Interrupt();

        // Under fast-changing danger when low on ammo, just pick up legs and run
        // Avoid flip flops
        if (State == BehaviourState.Fleeing
            && Weapon.State == WeaponState.Empty
            && previousDanger != null
            && previousDanger != target)
        {
            SetScared();
            return;
        }

        switch (Attitude)
        {
            case HumanAttitude.Combative:

                // For example, a target that is not moving leaves attack as true only when it is
                // outside attack range. A moving target is tested against moving-attack range or
                // aim range instead, and a blocked path keeps attack false.
                bool attack = Climber.CanMoveForward();

                // Attack if target isn't moving or not detectable 
                if (attack)
                {
                    attack = Weapon.IsTargetMoving(target);
                    
                    // Run after moving enemies
                    if (!attack)
                    {
                        attack = !Weapon.IsInAttackRange(target);
                    }
                    else
                    {
                        // But also attack with direction alignment when running
                        if (Mover.State == MoveableState.Moving && Weapon.TargetHasSameDirection(target))
                        {
                            // Attack with "movement aiming"
                            attack = !Weapon.IsInMovingAttackRange(target);
                        }
                        else
                        {
                            // Attack with normal aiming
                            attack = !Weapon.IsInAimRange(target);
                        }
                    }
                }

                AttackTarget(attack, target);

                break;
            case HumanAttitude.Neutral:
                // Neutral humans pass true only for a still target outside moving-attack range
                // with a clear path ahead.
                if (MoveTowardStaticTargets
                    && !Weapon.IsTargetMoving(target)
                    && !Weapon.IsInMovingAttackRange(target)
                    && Climber.CanMoveForward())
                {
                    AttackTarget(true, target);
                }
                else
                {
                    AttackTarget(false, target);
                }
                break;
            case HumanAttitude.Fearfull:
                // An already fleeing fearful human is marked with SetCorneredOnFlee(false) and
                // does not start a new flee.
                if (State == BehaviourState.Fleeing)
                {
                    SetCorneredOnFlee(false);
                    return;
                }

                Flee(target.position);

                break;
        }
    }
}
