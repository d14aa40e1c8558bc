/*
 * Drives a human character's combat reaction and aim. AttackTarget picks one of three actions:
 * charge the target, stop and turn the weapon on it, or flee when the character can move but the
 * weapon is empty. Aiming works by tweening the vision cone's DeviationAngle with DOTween.
 * AimToward, AimTarget and UpdateVision call StopAimTweens before they touch the aimToward tween.
 * After AimToward completes, AimDeviation can swing the cone between the two ends of a range until
 * it is killed, and UpdateTopRotation copies the cone angle onto the effect animator.
 */
using UnityEngine;
using System;
using DG.Tweening;

public partial class HumanBehaviour : CharacterBehaviour
{
    //============
    // Combat
    //============
    private void AttackTarget(bool moveToTarget, Transform target)
    {
        bool isAbleToMove = CanMove();
        bool isAbleToAttack = CanAttack();

        // The character is scared if either movement or attacking is blocked. Only the case of
        // free movement with an empty weapon leads to an action; every other scared case does
        // nothing here.
        bool scared = !isAbleToMove || !isAbleToAttack;

        if (scared)
        {
            // Check if out of ammo.
            if (isAbleToMove && Weapon.State == WeaponState.Empty)
            {
                Flee(target.position, false);
            }
        }
        else
        {
            // When moveToTarget is true the character runs at the target; otherwise it stops and
            // turns the weapon on it.
            if (moveToTarget)
            {
                MoveToTarget(target);
            }
            else
            {
                SetTarget(target);
            }
        }
    }

    public void Explode(int explosionIndex)
    {
        // The character is frozen, untargeted, made invincible and stopped before the explosion is
        // spawned at its position. The explosion index must be within the shared explosion list.
        Freeze(true);
        Attacker.RemoveTarget();
        Health.SetInvincible(true);
        Mover.Stop(false);

        EnableSelection(false);
        EnableSenses(false);

        SharedAsset.ExplosionAssets[explosionIndex].CreateGameObject(null, transform.position, true);

        Health.Kill(null, DamageType.None, true, null);
    }
    
    //============
    // Controller
    //============
    public override bool CanMove()
    {
        // A grabbed character cannot move, whatever the base checks say.
        return !IsGrabbed && base.CanMove();
    }

    //============
    // Attack Target
    //============
    private void MoveToTarget(Transform target)
    {
        State = BehaviourState.Charging;
        Mover.MoveToward(target.transform.position, MoveSpeed.Run);
    }

    private void SetTarget(Transform target)
    {
        VisionCone.ResetDirection();

        // Look Toward Target.
        Mover.LookToward(target.position);
        // The character turns toward the target first and then stops, so it keeps that facing.
        Mover.Stop(false);

        // Only reset target.
        // A target the weapon already has only re-enables targeting. A different target replaces
        // the current one only when the weapon has none or the new one is closer.
        if (Weapon.IsTarget(target))
        {
            Weapon.Attack.Targeting = true;
        }
        else if (!Weapon.HasTarget() || Weapon.CloserThanCurrentTarget(target, false))
        {
            Weapon.SetTarget(target);
        }
    }

    //============
    // Aim
    //============
    public override void AimToward(float angle, bool speedBased, float setAngleDuration, bool playStartAim, bool playDeviations, bool keepAlerted, Range stayDeviationAngle, float deviationDuration, bool saveCurrentAngle, System.Action onComplete = null)
    {
        // When the vision does not follow the target, the whole request is ignored, and onComplete
        // is never invoked.
        if (!VisionFollowTarget)
        {
            return;
        }

        if (saveCurrentAngle)
        {
            // This stores the requested angle, not the cone's current one.
            previousDeviationAngle = angle;
        }

        ContinueAlert();
        StopAimTweens();
        Weapon.ForceAim();
        VisionCone.RayCount = SharedAsset.AimRayCount;
        VisionCone.Angle = SharedAsset.AimFieldOfView;
        VisionCone.Distance = SharedAsset.AimDistance;

        // With speedBased set, DOTween treats setAngleDuration as a speed in degrees per second
        // instead of a duration.
        aimToward = DOTween.To(() => VisionCone.DeviationAngle, value => VisionCone.DeviationAngle = value, angle, setAngleDuration).SetSpeedBased(speedBased).SetEase(Ease.InOutQuad)
        .OnUpdate(
            () => 
            {
                isNotAliveWhenAiming = false;
            })
        .OnComplete(
            () => 
            {
                HumanAnimation.StartAim();

                // Deviation always starts toward the minimum end of the range (targetMin is true).
                AimDeviation(playDeviations, angle, keepAlerted, stayDeviationAngle, deviationDuration, true);

                onComplete?.Invoke();
            });

        // The animation starts at once while the tween runs. StartAim is also called again when
        // the tween completes.
        if (playStartAim)
        {
            HumanAnimation.StartAim();
        }
        else
        {
            HumanAnimation.Aim();
        }
    }

    private void AimTarget(float angle, float duration, bool keepAlerted)
    {
        if (!VisionFollowTarget)
        {
            return;
        }

        // Shooting is turned off while the cone turns, and this method never turns it back on.
        AllowShooting(false);
        StopAimTweens();
        VisionCone.RayCount = SharedAsset.AimRayCount;
        VisionCone.Angle = SharedAsset.AimFieldOfView;
        VisionCone.Distance = SharedAsset.AimDistance;

        aimToward = DOTween.To(() => VisionCone.DeviationAngle, value => VisionCone.DeviationAngle = value, angle, duration).SetEase(Ease.InOutQuad)
        .OnUpdate(
            () => 
            {
                isNotAliveWhenAiming = false;
            })
        .OnComplete(
            () => 
            {
                // The effect animator is only rotated at completion, so it jumps to the final
                // angle.
                UpdateTopRotation(keepAlerted);
            });
    }

    private void AllowShooting(bool allow)
    {
        Weapon.AllowAttack = allow;
    }

    private void AimDeviation(bool playDeviations, float defaultangle, bool keepAlerted, Range stayDeviationAngle, float setAngleDuration, bool targetMin)
    {
        // Check if just aim need to stop.
        if (playDeviations)
        {
            // For example, with defaultangle 10 and a range of -5 to 5, the legs alternate between
            // targets 5 and 15, each taking setAngleDuration. The OnComplete below starts the next
            // leg.
            float targetDeviation = defaultangle + (targetMin ? stayDeviationAngle.MinValue : stayDeviationAngle.MaxValue);
            this.aimDeviation = DOTween.To(() => VisionCone.DeviationAngle, value => VisionCone.DeviationAngle = value, targetDeviation, setAngleDuration).SetEase(Ease.InOutQuad)
            .OnUpdate(
                () =>
                {
                    UpdateTopRotation(keepAlerted);
                })
            .OnComplete(
                () => 
                {
                    // Aim to opposite.
                    AimDeviation(true, defaultangle, keepAlerted, stayDeviationAngle, setAngleDuration, !targetMin);
                });
        }
        else
        {
            // The tween is killed without completing, so OnComplete does not run and the swinging
            // stops.
            TweenExtensions.Kill(aimDeviation, false);
        }
    }

    public override void StopAiming(bool playStopAim, bool resetVision)
    {
        if (!VisionFollowTarget)
        {
            return;
        }

        StopAimTweens();

        Weapon.StopForceAim();

        if (playStopAim)
        {
            // Animation.
            HumanAnimation.StopAim();
        }

        if (resetVision)
        {
            ResetVision();
        }

        // The alert timer is stopped, and the character returns to Idle whether or not the vision
        // was reset.
        AlertedTimer.Stop();

        State = BehaviourState.Idle;
    }

    private void UpdateTopRotation(bool keepAlerted)
    {
        if (keepAlerted)
        {
            RestartAlert();
        }

        float angle = VisionCone.DeviationAngle;

        // A character facing left mirrors the angle, so a deviation of 20 becomes a rotation of
        // -20.
        if (transform.right == Vector3.left)
        {
            angle = -angle;
        }

        HumanAnimation.EffectAnimator.transform.localRotation = Quaternion.Euler(0, 0, angle);
    }

    //============
    // Vision Target
    //============
    private void UpdateVision(GameObject target)
    {
        // Only vision target if target within weapon vision range.
        bool allowWeaponAttack = VisionFollowTarget && Weapon.AllowAttack && target.transform == Attacker.Target;

        // Tracking only happens when the object is the attacker's current target and the weapon is
        // allowed to attack.
        if (allowWeaponAttack)
        {
            RestartAlert();
            StopAimTweens();
            // The angle from LookAt is applied straight to the effect animator, replacing any
            // rotation from the tweens stopped just above.
            float angle = VisionCone.LookAt(GetTargetAimPosition(target), SharedAsset.VisionAngleRange);
            HumanAnimation.EffectAnimator.transform.localRotation = Quaternion.Euler(0, 0, angle);

            // Make sure weapon can aim to target.
            if (SharedAsset.OverrideOnAim)
            {
                VisionCone.RayCount = SharedAsset.AimRayCount;
                VisionCone.Angle = SharedAsset.AimFieldOfView;
                VisionCone.Distance = SharedAsset.AimDistance;
            }
        }
    }

    private Vector3 GetTargetAimPosition(GameObject target)
    {
        // A Character is aimed at its capsule's position; any other object is aimed at its
        // transform position.
        if (target.GetComponent<Character>(out Character character))
        {
            return character.Components.Capsule.GetPosition();
        }

        return target.transform.position;
    }
}
