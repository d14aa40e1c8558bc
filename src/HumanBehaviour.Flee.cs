/*
 * Decides how a human character reacts to danger and to alerts by setting its BehaviourState and
 * starting the matching timers. Flee picks between running, standing to face the threat, or
 * turning scared, based on the Screamed state, Frozen, cornered, grounding, attitude and weapon
 * state. The three alert methods all enter an alerted state and restart AlertedTimer, differing in
 * what they report or signal.
 */
using UnityEngine;

public partial class HumanBehaviour : CharacterBehaviour
{
    /// <summary>
    /// Has no effect once State is Screamed or while Frozen.
    /// </summary>
    public void Flee(Vector3 danger, bool runToward = false)
    {


        if (State != BehaviourState.Screamed)
        {
            Patroller.Interrupt();

            if (!Frozen)
            {
                if (!cornered)
                {
                    // An uncornered character that is not grounded is left as it is.
                    if (Mover.IsGrounded)
                    {
                        FleeingTimer.Start();

                        State = BehaviourState.Fleeing;

                        Weapon.RemoveTarget();

                        if (runToward)
                        {
                            Mover.MoveToward(danger, MoveSpeed.Run);
                        }
                        else
                        {
                            Mover.MoveOpposite(danger, MoveSpeed.Run);
                        }

                        // Before a zombie explosion, senses are also switched off.
                        if (FleeBeforeZombieExplode)
                        {
                            EnableSenses(false);
                            Weapon.RemoveTarget();
                        }
                    }
                }
                else
                {
                    // A cornered, non-fearful character either runs facing the danger or holds
                    // position facing it.
                    if (Attitude != HumanAttitude.Fearfull)
                    {
                        if (FleeBeforeZombieExplode)
                        {
                            if (Mover.IsGrounded)
                            {
                                fleeingExplosion = true;

                                FleeingTimer.Start();

                                State = BehaviourState.Fleeing;

                                Weapon.RemoveTarget();

                                Mover.LookToward(danger);
                                Mover.Move(MoveSpeed.Run, false);

                                EnableSenses(false);
                            }
                        }
                        else
                        {
                            // A shell-by-shell reload keeps going; otherwise the weapon idles.
                            if ((Weapon.State == WeaponState.Reloading) && (Weapon.ReloadType == ReloadType.ShellByShell))
                            {
                                //not cancel;
                            }
                            else
                            {
                                if (!FleeChangeDirection.Started)
                                {
                                    Mover.LookToward(danger);
                                }
                                Weapon.Idle(true);
                            }
                        }
                    }
                    else
                    {
                        // A fearful cornered character only becomes scared once its weapon is
                        // empty.
                        if (Weapon.State == WeaponState.Empty)
                        {
                            SetScared();
                        }
                    }
                }
            }
        }

        
    }

    public void ContinueAlert()
    {
        State = BehaviourState.Alerted;
        AlertedTimer.Start();
    }

    /// <summary>
    /// Unlike ContinueAlert, this also reports the alert start.
    /// </summary>
    public void RestartAlert()
    {
        State = BehaviourState.Alerted;
        AlertedTimer.Start();
        AlertReporter.ReportAlertStart();
    }

    /// <summary>
    /// Also stops IgnoreHumanAlertTimer and sends the alerted signal.
    /// </summary>
    public void StartAlert()
    {
        State = BehaviourState.StartAlert;
        AlertedTimer.Start();
        IgnoreHumanAlertTimer.Stop();
        AlertReporter.ReportAlertStart();
        Character.Components.CharacterSignalProxy.SendAlerted();
    }

    public override void OnAlert(GameObject alert)
    {
        // Null alerts are ignored; otherwise the alert is relayed from its position within
        // AlertRelayRadius.
        if (alert != null)
        {
            Character.OnAlert(alert, alert.transform.position, AlertRelayRadius);
        }
        
    }
}
