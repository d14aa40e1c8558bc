/*
 * Handles a human character's reactions to alerts, scares, gaining or losing a target, being
 * grabbed and attacking, mostly by setting BehaviourState and driving Mover, Patroller, Weapon,
 * Stopper and timers. Acquiring a target saves and halts movement and enters Attacking. Losing it
 * either aims back and resumes patrol or starts TargetLostTimer. A grab sets Attacked and
 * IsGrabbed, which CancelGrab clears.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using DG.Tweening;

public partial class HumanBehaviour : CharacterBehaviour
{
    public void HandleAlert()
    {
        State = BehaviourState.Alerted;
        if (alertPosition != null)
        {
            // Above Alert, only attitudes within one step of Curious turn to look, and higher ones
            // stay put; Alert or lower runs to the spot.
            if (Attitude > HumanAttitude.Alert)
            {
                if (Attitude - HumanAttitude.Curious <= 1)
                    Mover.LookToward(alertPosition.Value);
            }
            else
                Mover.MoveToward(alertPosition.Value, MoveSpeed.Run);
            // Cleared so the same alert is not acted on again.
            alertPosition = null;
        }
    }

    private void SetScared()
    {
        Patroller.Interrupt();
        State = BehaviourState.Scared;
        // OnScared fires only when the timer is not already running, so a repeated scare does not
        // notify twice.
        if (!ScaredTimer.Started)
            Character.OnScared();
        ScaredTimer.Start();
    }

    public override void OnIdle()
    {
        State = BehaviourState.Idle;
    }

    public override void ApplyMutationFromBlocker(CharacterMutation mutation)
    {

    }

    public override void OnTargetAcquired()
    {
        // A grabbed (Attacked) or frozen human does not switch to attacking.
        if (!Frozen
            && State != BehaviourState.Attacked)
        {
            if (VisionFollowTarget)
                AimTarget(VisionCone.GetAngle(GetTargetAimPosition(Attacker.Target.gameObject), SharedAsset.VisionAngleRange, false), 0.25f, true);

            TargetLostTimer.Stop();
            Stopper.SetActive(true);
            // Movement state is saved before Mover.Stop so it can be restored later.
            SaveMovingState();
            Mover.Stop(false);
            if (Weapon.IsEmpty)
                ReloadWeapon();
            State = BehaviourState.Attacking;
        }
    }

    public override void OnTargetLost()
    {
        // Fear states, being attacked, or the attacker being mid-attack keep the current
        // behaviour.
        if (!Frozen
            && State != BehaviourState.Attacked
            && State != BehaviourState.Fleeing
            && State != BehaviourState.Scared
            && State != BehaviourState.Screamed
            && Attacker.State != AttackerState.Attacking
            && Attacker.State != AttackerState.FinishAttack)
        {
            if (VisionFollowTarget)
            {
                ContinueAlert();
                TargetLostTimer.Stop();
                // Kept in aimToward; after one second it aims back to previousDeviationAngle, then
                // resumes patrol.
                aimToward = Timer.DelayedCall(1f, () => AimToward(previousDeviationAngle, true, 10f, onFinish: ResumePatrol));
            }
            else if (Attacker.State == AttackerState.Aiming
                || Attacker.State == AttackerState.StartAiming)
            {
                ContinueAlert();
                TargetLostTimer.Start();
            }
        }
    }

    public override void OnStopAiming()
    {
        StopAimTweens();
        Stopper.SetActive(false);
        if (Weapon.State != WeaponState.Reloading)
            Weapon.Idle(true);
        // Reports target loss only if a target is still held.
        if (Attacker.HasTarget())
            Character.OnTargetLost();
        ResetVision();
    }

    public override void OnTargetMissed()
    {
    }

    public bool IsGrabbed { get; private set; }

    public override void OnGrabbed(Transform assailantTransform)
    {
        // Grabs are ignored while stepping or when GrabbedOnAttacked is off.
        if (GrabbedOnAttacked
            && Mover.State != MoveableState.Stepping)
        {
            StopAimTweens();
            Patroller.Interrupt();
            Assailant = assailantTransform.GetComponentInChildren<Attacker>();

            // While FleeChangeDirection runs, the human keeps facing away instead of turning to
            // the assailant.
            if (!FleeChangeDirection.Started)
                Mover.LookToward(assailantTransform.position);
            Mover.Stop(false);
            // Makes other attackers skip this human until CancelGrab reverses it.
            if (!AllowMultipleAttackers)
                IgnoredByAttacker(true);
            Stopper.SetActive(false);
            Weapon.Idle(true);
            State = BehaviourState.Attacked;
            IsGrabbed = true;
        }
    }

    void CancelGrab()
    {
        IgnoredByAttacker(false);
        IsGrabbed = false;
    }

    public Transform MovingAttack { get; private set; }

    public void StartMovingAttack()
    {
        if (SharedAsset.Attachments.ContainsKey("moving_attack"))
        {
            var movingAttackAttachment = SharedAsset.Attachments["moving_attack"].transform;

            // Prevents spawning a second attachment while one is active.
            if (MovingAttack == null)
            {
                MovingAttack = ComponentSingleton<GamePoolManager>.Instance.Spawn(movingAttackAttachment, transform);
                MovingAttack.localPosition = movingAttackAttachment.localPosition;
            }
        }
    }

    public void StopMovingAttack()
    {
        if (MovingAttack != null)
        {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(MovingAttack);
            MovingAttack = null;
        }
    }

    public override void OnAttackStart()
    {
        
    }

    public override void OnAttack()
    {
        if (InvincibleOnAttack)
            Health.SetInvincible(true);
    }
}
