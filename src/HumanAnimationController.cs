/*
 * Plays the human's named animation states, passing a HumanBehaviour or Mover method to Play as
 * the callback for the clips that hand control back. The aim clips go to the UpperBody child's own
 * Animator instead of the base Play.
 */
using UnityEngine;

public class HumanAnimationController : CharacterAnimationController
{
    private HumanBehaviour Human => GetComponent<HumanBehaviour>();

    /// <summary>The upper body, tilted toward what the human aims at.</summary>
    public Animator EffectAnimator => this.Child<Animator>("UpperBody");

    public override void OnStateChanged(BehaviourState state)
    {
        // Only StartAlert is handled here; every other state goes to the base controller.
        if (state == BehaviourState.StartAlert) Play("Alert", Human.HandleAlert);
        else base.OnStateChanged(state);
    }

    public void PlayTurn() => Play("Turn", Human.Mover.InvertOrientation);
    public void PlayAlertEnd() => Play("AlertEnd", Human.OnAlertEnd);
    public void PlayAlertStand() => Play("AlertStand");
    public void OnScreamEnd() => Play("ScreamEnd", Human.OnScreamEnd);
    public void ResetStepping() => Play("Idle");
    public void StartAim() => EffectAnimator.Play("StartAim");
    public void Aim() => EffectAnimator.Play("Aim");
    public void StopAim() => EffectAnimator.Play("StopAim");
    public void PlayStopperBreak() => Play("StopperBreak");
}
