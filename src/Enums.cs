/*
 * Shared enumerations for behaviour, movement, attack, weapon and mutation states, along with tags
 * and damage types. Apart from Tag, their values are sequential from zero.
 */
using System;

public enum BehaviourState { Idle, StartAlert, Alerted, Fleeing, Charging, Attacking, Attacked, Scared, Screamed }

// HandleAlert relies on this order: up to Alert runs to the alert, Curious and Neutral look, the rest stay.
public enum HumanAttitude { Combative, Aggressive, Alert, Curious, Neutral, Fearfull, Coward }

/// <summary>
/// None is the default value, so a MoveSpeed that is never set reads as None.
/// </summary>
public enum MoveSpeed { None, Walk, Run, Sprint }

public enum MoveableState { Stand, Moving, Climbing, Falling, Pushed, Stepping }

public enum AttackerState { None, StartAiming, Aiming, Attacking, FinishAttack }

public enum WeaponState { Idle, Aiming, Firing, Reloading, Empty }

public enum ReloadType { Magazine, ShellByShell }

public enum InteractableState { Inactive, Active }

public enum MutationType { None, Run, Jump, Explode }

/// <summary>
/// Tag values are powers of two, so several tags can be combined in one value.
/// </summary>
[Flags]
public enum Tag { None = 0, Vip = 1, Interactable = 2, NoDanger = 4, Sneaky = 8, NoForce = 16, Zombie = 32 }

public enum DamageType
{
    None, Fall, Melee, Explosion, Boomer, Fire, Earth, Stun, Spit, Contamination, Spikes, Electricity, Laser, Plasma,
    Ripped, Squashed, Bite, Tank, TankDash, Crawler
}
