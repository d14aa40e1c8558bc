/*
 * Reacts to movement and physics events for a human character, and runs the per-frame checks for
 * the attacked, scared, scream and charging states. Getting stuck, nearing a fall, or turning
 * twice quickly while fleeing all lead into SetCorneredOnFlee. That method ends the flight and
 * then either scares or alerts the character, depending on its attitude. A speed change is handled
 * one way when the character stops and another way when it starts moving. OnStateChanged stops the
 * state timers so each new state starts with fresh timing.
 */
using UnityEngine;


public partial class HumanBehaviour : CharacterBehaviour
{
    /// <summary>
    /// Frozen characters ignore this call.
    /// </summary>
    private void SetCorneredOnFlee(bool changeDirection)
    {
        if (!Frozen)
        {
            if (State == BehaviourState.Fleeing)
            {
                cornered = true;
                if (changeDirection)
                {
                    Mover.InvertOrientation();
                }

                Mover.Stop(false);
                if (Attitude == HumanAttitude.Fearfull)
                {
                    SetScared();
                }
                else
                {
                    State = BehaviourState.Alerted;
                }
            }
            else if (State == BehaviourState.Charging)
            {
                Mover.Stop(false);
            }
            else
            {
                // In any other state, a grounded character that is not mid-attack steps back,
                // opposite its current orientation.
                if (Attacker.State != AttackerState.Attacking && Mover.IsGrounded)
                {
                    Mover.Move(Vectors.Invert(Mover.Orientation), MoveSpeed.None, false);
                }
            }
        }
    }

    private void UpdateAttackedState()
    {
        // The grab is released once the assailant is missing, inactive or targeting someone else.
        if (GrabbedOnAttacked && IsGrabbed &&
            (Assailant == null || !Assailant.gameObject.activeInHierarchy || Assailant.Target != transform))
        {
            CancelGrab();
            Assailant = null;
            if (!AllowMultipleAttackers)
            {
                IgnoredByAttacker(false);
            }

            Mover.Stop(false);
            RestartAlert();
            HumanAnimation.PlayAlertStand();
        }
    }

    private void UpdateScaredState()
    {
        // The timer starts on the first update of the scared state, and OnScared fires only then.
        // OnStateChanged stops the timer, so entering the state again restarts the countdown.
        if (!ScaredTimer.Started)
        {
            ScaredTimer.Start();
            Character.OnScared();
        }

        if (ScaredTimer.IsComplete())
        {
            cornered = false;
            previousDanger = null;
            RestartAlert();
        }
    }

    private void UpdateScreamState()
    {
        if (ScreamedTimer.IsComplete())
        {
            HumanAnimation.OnScreamEnd();
        }
    }

    private void UpdateChargingState()
    {
        if (!Weapon.HasVisibleTarget())
        {
            Character.OnTargetLost();
        }
    }

    /// <summary>
    /// Timers and the look direction from the previous state never carry over into the next one.
    /// </summary>
    protected override void OnStateChanged()
    {
        base.OnStateChanged();
        FlipTimer.Stop();
        ScreamedTimer.Stop();
        AlertedTimer.Stop();
        fleeingExplosion = false;
        FleeingTimer.Stop();
        ScaredTimer.Stop();
        VisionCone.ResetDirection();
        TargetLostTimer.Stop();
    }

    public override void OnDirectionChange()
    {
        VisionCone.ResetDirection();
        // The first direction change while fleeing only starts a 0.5 second window. A further
        // change while that timer is started counts as being cornered, and passes false so the
        // orientation is not inverted again.
        if (State == BehaviourState.Fleeing)
        {
            FleeChangeDirection.Update();
            if (!FleeChangeDirection.Started)
            {
                FleeChangeDirection.Start(0.5f);
            }
            else
            {
                SetCorneredOnFlee(false);
            }
        }
    }

    public override void OnSpeedChange()
    {
        IgnoredByAttacker(false);
        Weapon.Idle(true);
        // Stopping re-enables senses only for a fleeing character. Any nonzero speed instead
        // clears cornered status, aim, target and assailant, and restores the default vision.
        if (Mover.CurrentSpeed == MoveSpeed.None)
        {
            fleeingExplosion = false;
            StopMovingAttack();
            if (State == BehaviourState.Fleeing)
            {
                EnableSenses(true);
            }
        }
        else
        {
            cornered = false;
            StopAimTweens();
            Stopper.SetActive(false);
            Climber.ResetState();
            Weapon.RemoveTarget();
            Assailant = null;
            ResetVision();
        }
    }

    protected override void CancelClimb()
    {
        HumanAnimation.ResetStepping();
        Mover.Fall();
    }

    /// <summary>
    /// Vision is rebuilt from the shared asset's ray count and field of view plus this character's
    /// own distance, with no deviation.
    /// </summary>
    public void ResetVision()
    {
        VisionCone.RayCount = SharedAsset.RayCount;
        VisionCone.Angle = SharedAsset.FieldOfView;
        VisionCone.Distance = VisionDistance;
        VisionCone.DeviationAngle = 0f;
        VisionCone.UpdateAngles(true);
    }

    public override void OnStuck()
    {
        SetCorneredOnFlee(true);
    }

    public override void OnImminentFall()
    {
        SetCorneredOnFlee(true);
    }

    public override void OnApplyForce()
    {
        Character.AfterStepping(false);
        IgnoredByAttacker(false);
        // A pushed character that is not ignoring its senses goes idle and keeps its alert. Its
        // senses stay off until OnHitGround turns them back on.
        if (!SensesIgnored)
        {
            SetIdle();
            ContinueAlert();
            EnableSenses(false);
            Weapon.RemoveTarget();
        }
    }

    public override void OnHitGround(float velocity)
    {
        EnableSenses(true);
        // The threshold is inclusive: with a MinLandingVelocity of 10, landing at 10 deals damage
        // but landing at 9.9 does not.
        if (velocity >= MinLandingVelocity)
        {
            ApplyFallDamage(velocity);
        }

        SaveMovingState();
        Mover.Stop(false);
    }

    public override void OnHitWall(Vector2 normal)
    {
        if (!Mover.IsGrounded)
        {
            // An airborne wall hit pushes the body off the wall and downward. A normal of (1,0)
            // gives an impulse of (0.5,-0.5).
            Body.AddForce((normal + Vector2.down) * 0.5f, ForceMode2D.Impulse);
        }
    }
}
