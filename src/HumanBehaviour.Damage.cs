/*
 * Handles an incoming hit on a human character. Unless it is frozen or ignoring damage, it turns
 * its senses on, stops aim tweens, interrupts patrolling and deactivates the stopper. It then
 * keeps the damage parameters and picks a state and movement response from their damage type.
 */
using UnityEngine;

public partial class HumanBehaviour : CharacterBehaviour
{
    public override void OnDamage(Parameters param = null)
    {
        // A frozen or damage-ignoring character skips every reaction, including storing the
        // parameters.
        if(!Frozen && !IgnoreDamages)
        {
            if(!SensesEnabled)
            {
                EnableSenses(true);
            }

            StopAimTweens();
            Patroller.Interrupt();
            Stopper.SetActive(false);

            // This is assigned even when null, so a hit without parameters replaces the previous
            // damage record, and the null check below then skips all type-specific handling.
            lastDamages = param;
            
            if(lastDamages != null)
            {
                if(lastDamages.GetValue<string>("Id") == "activate")
                {
                    gameObject.SetActive(true);
                }

                DamageType type = lastDamages.GetValue<DamageType>("DamageType");

                switch(type)
                {
                    case DamageType.None:
                        if(Mover.IsGrounded)
                        {
                            State = BehaviourState.Attacked;
                        
                            Weapon.Idle(true);
                        }
                        break;

                    case DamageType.Explosion:
                    case DamageType.Boomer:
                        RestartAlert();
    
                        Weapon.Idle(true);
                    
                        // Only grounded characters tagged NoForce are halted; the others keep
                        // moving after an explosion.
                        if(gameObject.HasAnyTags(Tag.NoForce) && Mover.IsGrounded)
                        {
                            Mover.Stop();
                        }
                        break;

                    case DamageType.Fire:
                    case DamageType.Earth:
                    case DamageType.Stun:
                        // A screaming or airborne character keeps its current motion instead of
                        // sprinting.
                        if(State != BehaviourState.Screamed && Mover.IsGrounded)
                        {
                            Mover.Move(MoveSpeed.Sprint);
                        }
                        break;

                    case DamageType.Spit:
                        break;

                    default:
                        if(Mover.IsGrounded)
                        {
                            State = BehaviourState.Attacked;
                        
                            Weapon.Idle(true);
                            
                            // The turn toward the attacker is skipped while FleeChangeDirection
                            // has started, but the character still stops.
                            if(!FleeChangeDirection.Started)
                            {
                                Mover.LookToward(lastDamages.GetValue<Transform>("Attacker").position);
                            }
                            
                            Mover.Stop();
                        }
                        break;
                }
            }
        }
    }
}
