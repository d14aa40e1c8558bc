public partial class HumanBehaviour : CharacterBehaviour {
	protected partial class ResetHumanBehaviour : ResetCharacterBehaviour, IResetComponent<HumanBehaviour> {
		/// <summary>
		/// Returns a pooled human to a fresh state. It runs the base reset first, then clears
		/// coroutines, aiming, the vision cone, flags, timers and alert links, and switches senses,
		/// selection, the alert reporter, the capsule and the component back on.
		/// </summary>
		public void Reset(HumanBehaviour component) {
			base.Reset(component);

			// Stop coroutines
			component.StopAllCoroutines();
			component.StopMovingAttack();
			component.VisionCone.ResetDeviationAngle();
			component.VisionCone.ResetDirection();
			component.previousDeviationAngle = 0;
			component.StopAimTweens();

			component.InvertRiseDirection = false;

			component.SetScaredOnAlert = false;

			component.WasMoving = false;
			component.IsGrabbed = false;
			// Stop timers
			component.cornered = false;
			component.RandomFlipSeed = 0;
			component.StopAllTimers();
			component.FleeChangeDirection.Stop();
			component.previousDanger = null;
			// Activate behaviours
			component.alertPosition = null;
			component.alerter = null;
			component.EnableSenses(true);
			component.EnableSelection(true);
			component.AlertReporter.IsActive = true;
			component.Capsule.enabled = true;
			component.enabled = true;
			component.HumanAnimation.SetActive(true);
			component.IsVip = false;
			// The Vip tag is removed along with the flag, so the two agree.
			component.Tags.RemoveTags(Tag.Vip);
            component.lastDamages = null;
		}
	}
}
