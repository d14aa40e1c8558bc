/*
 * Forwards attack, reload, patrol and fall events for a human character to its weapon, mover,
 * health and senses. Most attack reactions are skipped while Frozen is set.
 */
using DG.Tweening;
using UnityEngine;

public partial class HumanBehaviour : CharacterBehaviour {
  public override void OnAttackHit() {
    // Hits count only while the weapon is in the Firing state, so a hit event arriving during
    // reload or aiming does nothing.
    if (!Frozen && Weapon.State == WeaponState.Firing) {
      Weapon.AttackHit();
    }
  }

  public override void OnAttackStop() {
    if (!Frozen) {
      if (!Weapon.HasTarget()) {
        Weapon.RemoveTarget();
      }
      // When InvincibleOnAttack is set, invincibility is cleared at the end of each attack.
      if (InvincibleOnAttack) {
        Health.SetInvincible(false);
      }
      Weapon.Aim();
    }
  }

  public override void OnReloaded() {
    Weapon.Aim();
  }

  public void StopAimTweens() {
    // Passing false stops both tweens where they are instead of completing them.
    TweenExtensions.Kill(aimToward, false);
    TweenExtensions.Kill(aimDeviation, false);
  }

  public override void ApplyMutationEffect(CharacterMutation mutation) { }

  public override void CancelMutationEffect() { }

  public override void OnSacrificeStart() { }

  public override void OnStartPatrol(bool ignoreSenses) {
    if (ignoreSenses) {
      IgnoreSenses(ignoreSenses);
    }
    StopCurrentAction();
  }

  public override void StartJump() { }
  public override void OnJump() { }
  public override void JumpFall() { }

  public override void StartSpit() { }
  public override void OnSpit() { }
  public override void StopSpit() { }

  public override void OnMagazineEmpty() {
    ReloadWeapon();
  }

  /// <summary>
  /// Stops the mover before starting the reload, so the character stands still while reloading.
  /// </summary>
  private void ReloadWeapon() {
    State = BehaviourState.Attacking;
    Mover.Stop(false);
    Weapon.StartReload();
  }

  public override void OnWeaponEmpty() { }

  /// <summary>
  /// The character stops stepping, being targeted by attackers, sensing and targeting with its
  /// weapon, and the Stopper object is deactivated.
  /// </summary>
  public override void OnFall() {
    Character.AfterStepping(false);
    IgnoredByAttacker(false);
    EnableSenses(false);
    Weapon.RemoveTarget();
    Stopper.SetActive(false);
  }
}
