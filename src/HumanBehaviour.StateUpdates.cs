/*
 * Per-frame handlers for a human character's idle, alerted and fleeing states, coordinating the
 * patroller, mover, timers and animation. Idle resumes an interrupted patrol and, while standing,
 * turns the character at random intervals. The alerted and fleeing timers start on the first call
 * in which they are not yet started. Fleeing ends by turning around and restarting the alert, or
 * retries half a second later when the mover is busy.
 */
using UnityEngine;

public partial class HumanBehaviour : CharacterBehaviour
{
	private void UpdateIdleState()
	{
		// Nothing here runs while the patroller is acting.
		Patroller.PatrolState state = this.Patroller.State;
		if (state != Patroller.PatrolState.Acting)
		{
			if (state == Patroller.PatrolState.Interrupted)
			{
				this.ResumePatrol();
			}
			else if (this.Mover.State != MoveableState.Stand)
			{
				this.FlipTimer.Stop();
			}
			else
			{
				if (this.RandomFlip)
				{
					if (!this.FlipTimer.Started)
					{
						// The seed is post-incremented, so each draw uses a fresh seed and
						// successive intervals can differ.
						this.FlipTimer.Start(this.FlipTimeRange.GetRandom(this.RandomFlipSeed++));
					}
					if (this.FlipTimer.IsComplete())
					{
						// The timer is restarted before turning so turns keep recurring at new
						// random intervals.
						this.FlipTimer.Start(this.FlipTimeRange.GetRandom(this.RandomFlipSeed++));
						if (this.State == BehaviourState.Idle && this.Mover.State == MoveableState.Stand)
						{
							this.HumanAnimation.PlayTurn();
						}
					}
				}
				if ((!this.Frozen && !this.SensesEnabled && this.Mover.IsGrounded && this.Mover.State == MoveableState.Moving) || this.Mover.State == MoveableState.Stand)
				{
					this.EnableSenses(true);
				}
			}
		}
	}

	private void ResumePatrol()
	{
		this.EnableSenses(true);
		this.Patroller.Resume();
	}

	private void UpdateAlertedState()
	{
		if (!this.AlertedTimer.Started)
		{
			this.AlertedTimer.Start();
		}
		if (this.AlertedTimer.IsComplete())
		{
			this.Mover.Stop(false);
			this.HumanAnimation.PlayAlertEnd();
		}
		// Losing the target stops movement and keeps the alert going in a standing pose rather
		// than ending it.
		if (this.TargetLostTimer.IsComplete())
		{
			this.WasMoving = false;
			this.Mover.Stop(false);
			this.ContinueAlert();
			this.HumanAnimation.PlayAlertStand();
		}
		if (this.SharedAsset.VisionFollowTarget && this.Attacker.Targeting && !this.Attacker.HasTarget())
		{
			this.Character.OnTargetLost();
		}
	}

	private void UpdateFleeingState()
	{
		if (this.State == BehaviourState.Fleeing)
		{
			if (!this.FleeingTimer.Started)
			{
				this.FleeingTimer.Start();
			}
			if (this.FleeingTimer.IsComplete())
			{
				if (this.FleeBeforeZombieExplode)
				{
					this.EnableSenses(true);
					this.cornered = false;
					this.fleeingExplosion = false;
				}
				// The character only turns back when grounded, has no weapon target and is not
				// climbing, falling, pushed or stepping; otherwise the check repeats after 0.5
				// seconds.
				if (this.Mover.IsGrounded && !this.Weapon.HasTarget() && this.Mover.State != MoveableState.Climbing && this.Mover.State != MoveableState.Falling && this.Mover.State != MoveableState.Pushed && this.Mover.State != MoveableState.Stepping)
				{
					this.Mover.Stop(false);
					this.Mover.InvertOrientation();
					this.RestartAlert();
				}
				else
				{
					this.FleeingTimer.Start(0.5f);
				}
			}
		}
	}
}
