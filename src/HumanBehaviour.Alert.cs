/*
 * Decides how a human character reacts to an alert and ends its alerted state. OnAlert filters
 * alerts through CanBeAlerted or CanReactToAlert, then scares the character, starts and relays a
 * new alert, or refreshes the current one. OnAlertEnd opens a window during which CanBeAlerted
 * rejects alerts from non-enemies.
 */
using UnityEngine;

public partial class HumanBehaviour : CharacterBehaviour
{
	public override void OnAlert( GameObject alert, Vector3 position, float radius )
	{
		if ( SensesIgnored ) return;
		// Alerts with no source pass only the general readiness check. Sourced alerts also skip
		// the character's own alerts, the ignore window and sneaky sources.
		if ( alert != null ? !CanBeAlerted( alert ) : !CanReactToAlert() ) return;

		Patroller.Interrupt();
		ComponentSingleton<GameSoundManager>.Instance.UpdateAlert( 1 );

		if ( SetScaredOnAlert )
		{
			SetScared();
			return;
		}

		var state = State;
		if ( state == BehaviourState.Idle )
		{
			Mover.Stop();
			StartAlert();
			RelayAlert( alert, position, radius );
			return;
		}
		else if ( state != BehaviourState.Alerted )
		{
			// States other than idle, alerted or scared ignore the alert.
			if ( BehaviourState.Scared != state ) return;
			SetScared();
			return;
		}

		if ( alert == null ) return;


		if ( alert.HasAnyTags( EnemyTag ) )
			RestartAlert();
		else
			ContinueAlert();
	}

	public void OnAlertEnd()
	{
		// The ignore window lasts as long as the alerted timer.
		IgnoreHumanAlertTimer.Start( AlertedTimer.Duration );
		AlertReporter.ReportAlertEnd();
		Character.OnIdle();
		if ( Mover.MoveOnStart )
			Mover.Move( DefaultSpeed );
		else
			Mover.Stop();
	}

	private bool CanBeAlerted( GameObject alert )
	{
		if ( alert == gameObject && alert != null ) return false;
		if ( !CanReactToAlert() ) return false;
		IgnoreHumanAlertTimer.IsComplete();
		if ( IgnoreHumanAlertTimer.Started && !alert.HasAnyTags( EnemyTag ) ) return false;
		// Sneaky sources alert only when in front.
		return !alert.HasAllTags( Tag.Sneaky ) || Attacker.IsInFront( alert.transform );
	}

	private bool CanReactToAlert() => ( !Frozen && !SensesIgnored && State != BehaviourState.Screamed && State != BehaviourState.Attacked &&
									   State != BehaviourState.Charging &&
									   !IsGrabbed && Mover.IsGrounded && ( Mover.State == MoveableState.Stand ||
									   Mover.State == MoveableState.Moving ) );

	private void RelayAlert( GameObject alert, Vector3 position, float radius )
	{
		if ( alert != null && alert.HasAnyTags( EnemyTag ) )
			alertPosition = position;
		else
			radius *= AlertRelayRatio;

		if ( radius <= 0.5f ) return;

		alerter = ( RelayAlertOverTime ? GamePoolManager.Instance.Spawn( continuousAlerter, AlertZone.transform ) : GamePoolManager.Instance.Spawn( oneshotAlerter, AlertZone.transform ) ).GetComponent<AlertEffect>();

		alerter.AlertRadius = radius;

		alerter.Alerter = gameObject;


		// Only the continuous alerter stays referenced and is timed by the fleeing duration.
		if ( RelayAlertOverTime )
			AlertRelayTimer.Start( FleeingTimer.Duration );
		else
			alerter = null;
	}
}
