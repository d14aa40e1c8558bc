/*
 * Exposes editor-serialized tuning values for a human character, most of them forwarded to its
 * Health, FallDamage, Attacker and VisionCone components, and handles its reactions to damage
 * ending, screams, scaring, repulsion and death. When damage ends the character goes idle and
 * either flees or carries on its alert, depending on its attitude and on the type of the last
 * damage. On death it ends its alert, decides from the damage type and level settings whether it
 * may rise again, grants DNA and notifies the end-game conditions. The SensesIgnored flag gates
 * EnableSenses, OnDamageEnd and OnScreamEnd. Despawning removes it from the kill condition and
 * restores the state saved by ResetHumanBehaviour.
 */
using System;
using UnityEngine;

public partial class HumanBehaviour : CharacterBehaviour
{
    [SerializeInEditor]
    public float AlertRelayRadius = 4;

    [SerializeInEditor("Rise On Death")]
    public bool RiseOnDeath = true;

    [SerializeInEditor("ADN Gain")]
    public int AdnGainOnDeath = GameConf.AdnGain;

    [SerializeInEditor]
    public bool GrabbedOnAttacked = true;

    [SerializeInEditor]
    public bool MoveTowardStaticTargets = true;

    [SerializeInEditor("Is Invincible?")]
    public bool IsInvincible { get; private set; }

    [SerializeInEditor("Health")]
    public float HealthValue
    {
        get { return Health.Hp; }
        // Assigning health sets both the maximum and the current value, so assigning 50 gives a
        // full 50 of 50.
        set
        {
            Health.MaxHp = value;
            Health.Hp = value;
        }
    }

    [SerializeInEditor("Maximum Fall Height")]
    public float MaximumFallHeight
    {
        get { return FallDamage.MaxFallHeight; }
        set { FallDamage.MaxFallHeight = value; }
    }

    [SerializeInEditor("Fall Velocity Threshold")]
    public float MaxVelocity
    {
        get { return FallDamage.DeathVelocityThreshold; }
        set { FallDamage.DeathVelocityThreshold = value; }
    }

    [SerializeInEditor("Attack Frequency")]
    public float AttackFrequency
    {
        get { return Attacker.AttackFrequency; }
        set { Attacker.AttackFrequency = value; }
    }

    [SerializeInEditor("Hit Multiple Targets")]
    public bool HitMulti
    {
        get { return Attacker.HitMultipleTargets; }
        set { Attacker.HitMultipleTargets = value; }
    }

    [SerializeInEditor("Max Targets")]
    public int MaxTargets
    {
        get { return Attacker.MaxTargets; }
        set { Attacker.MaxTargets = value; }
    }

    [SerializeInEditor("Vison")]
    public float VisionDistance
    {
        get { return VisionCone.Distance; }
        set { VisionCone.Distance = value; }
    }

    [SerializeInEditor("Attack Range")]
    public float AttackRange
    {
        get { return Attacker.AttackRange; }
        set { Attacker.AttackRange = value; }
    }

    [SerializeInEditor("Aim Range")]
    public float AimRange
    {
        get { return Attacker.AimRange; }
        set { Attacker.AimRange = value; }
    }

    [SerializeInEditor("Damage")]
    public float Damage
    {
        get { return Attacker.Damage; }
        set { Attacker.Damage = value; }
    }

    [SerializeInEditor("Damage Type")]
    public DamageType DamageType
    {
        get { return Attacker.DamageType; }
        set { Attacker.DamageType = value; }
    }

    [SerializeInEditor("Damage Range")]
    public float DamageRange
    {
        get { return Attacker.DamageRange; }
        set { Attacker.DamageRange = value; }
    }

    public void OnDamageEnd()
    {
        Mover.Stop();
        SetIdle();
        EnableSenses(true);

        // With senses ignored, the character stays idle and neither flees nor continues its alert.
        if (!SensesIgnored)
        {
            if (lastDamages != null)
            {
                // A damage record whose "Id" is "activate" also reactivates this object.
                if (lastDamages.GetValue<string>("Id") == "activate")
                {
                    gameObject.SetActive(true);
                }

                var position = lastDamages.GetValue<Transform>("Attacker").position;
                var damageType = lastDamages.GetValue<DamageType>("DamageType");

                // Contamination and Spit count as toxic. A Neutral human flees and then still
                // falls through to ContinueAlert. Coward and Aggressive humans flee with false as
                // the second argument and return without alerting. Any other attitude, non-toxic
                // damage or a null lastDamages goes straight to ContinueAlert.
                var toxic = (damageType == DamageType.Contamination || damageType == DamageType.Spit);

                if(toxic)
                {
                    switch (Attitude)
                    {
                        case HumanAttitude.Neutral:
                            Flee(position);
                            break;
                        case HumanAttitude.Coward:
                        case HumanAttitude.Aggressive:
                            Flee(position, false);
                            return;
                    }
                }
            }

            ContinueAlert();
        }
    }

    public override void OnDie(Parameters param = null)
    {
		try {
	        AlertReporter.ReportAlertEnd();

	        // A null param leaves the type as None, which only the permissive branch of AllowRise
	        // accepts.
	        var damageType = DamageType.None;

	        if (param != null)
	        {
	            damageType = param.GetValue<DamageType>("DamageType");
	        }

			// The flag is AND-ed with its own value, so once a death clears it, it stays false.
			// For example, Fire damage clears it under either level setting.
			RiseOnDeath = RiseOnDeath && AllowRise (damageType);

	        MutationSelector.Instance.GainDna(AdnGainOnDeath);
	        EndGameCondition.Instance.KillHumanCondition.Kill(this);

	        EndGameTarget.KillTarget();
	    } catch (NullReferenceException) {
			Debug.LogError("Null ref in Human OnDie on character "+SharedAsset.name+", what's null?! AlertReporter? "+(AlertReporter == null) + "MutationSelector? "+(MutationSelector.Instance == null) +"EndGameCondition? "+((EndGameCondition.Instance == null)) +"KillHumanCondition? "+((EndGameCondition.Instance != null && EndGameCondition.Instance.KillHumanCondition == null))+"EndGameTarget? "+(EndGameTarget == null));
		}
	}

	/// <summary>
	/// When the level allows rising, every type except Spikes, Fire, Electricity, Laser, Plasma,
	/// Ripped and Squashed permits it. Otherwise only Contamination, Bite, Tank, TankDash, Crawler,
	/// Spit and Boomer do. Bite passes both branches; Fire passes neither.
	/// </summary>
	bool AllowRise(DamageType dmgType){
		return LevelSettings.Instance.AllowRiseFromTheDead ? 
			dmgType != DamageType.Spikes && 
			dmgType != DamageType.Fire && 
			dmgType != DamageType.Electricity && 
			dmgType != DamageType.Laser && 
			dmgType != DamageType.Plasma && 
			dmgType != DamageType.Ripped && 
			dmgType != DamageType.Squashed : 
			dmgType == DamageType.Contamination ||
			dmgType == DamageType.Bite ||
			dmgType == DamageType.Tank || 
			dmgType == DamageType.TankDash || 
			dmgType == DamageType.Crawler || 
			dmgType == DamageType.Spit || 
			dmgType == DamageType.Boomer;
	}

    public override void Select()
    {/*NoOp*/}

    public override void DeSelect()
    {/*NoOp*/}

    public override void Mutate(CharacterMutation mutation)
    {
        // The current action is stopped only when the mutation is usable; otherwise nothing
        // changes.
        if (Mutation.CanUseMutation(mutation))
        {
            StopCurrentAction();
            Mutation.Mutate(mutation);
        }
    }

    public void OnStopperBreak()
    {
        HumanAnimation.PlayStopperBreak();
    }

    public override void OnScared()
    {
        Stopper.SetActive(false);

        // The scared signal is sent even when the character is frozen and keeps its movement
        // state.
        if(!Frozen)
            Mover.Stop();

        Character.Components.CharacterSignalProxy.SendScared();
    }

    public void OnRepulse(bool freeze)
    {
        Freeze(freeze);
        CancelGrab();
        
        Mover.Stop();
        // Repulsion stops movement and disables Rage, whatever value freeze has.
        Rage.enabled = false;
    }

    public override void OnScreamStart(Vector3 screamPosition)
    {
		if(ResistScream)
			return;
		
        CancelGrab();

        Patroller.Interrupt();

        alertPosition = null;

        Stopper.SetActive(false);

        // A frozen character still loses its grab, patrol, alert position and stopper, but it
        // doesn't enter the Screamed state.
        if (!Frozen)
        {
            if (State != BehaviourState.Screamed)
            {
                Weapon.RemoveTarget();
                EnableSenses(false);

                StopCurrentAction();

                State = BehaviourState.Screamed;
                ScreamedTimer.Start();
                // The moving state is saved before Mover.Stop, so what is saved is the movement
                // the scream interrupted.
                SaveMovingState();
                Mover.Stop();

                Character.Components.CharacterSignalProxy.SendScreamed();
            }
            else
            {
                // A repeated scream only restarts the timer. This extends the Screamed state
                // without saving the moving state again or sending the signal again.
                ScreamedTimer.Start();
            }
        }
    }

    public override void OnScreamEnd()
    {
        SetIdle();

        if (SensesIgnored)
        {
            ResumePatrol();
        }
        else
        {
            // The alert carries a null source and a zero position, with AlertRelayRadius as its
            // relay range.
            Character.OnAlert(null, Vector2.zero, AlertRelayRadius);
        }

        EnableSenses(true);
    }

    public override void IgnoreSenses(bool ignored)
    {
        base.IgnoreSenses(ignored);
        // The alert zone is set directly here, as the opposite of ignored, and not through
        // EnableSenses.
        AlertZone.SetActive(!ignored);
    }

    public override void EnableSenses(bool state)
    {
        // While senses are ignored, this call changes nothing, even when state is true.
        if (!SensesIgnored)
        {
            SensesEnabled = state;
            Climber.Enable(state);
            Weapon.enabled = state;
            Vision.SetActive(state);
            DangerZone.SetActive(state);
            AlertZone.SetActive(state);
        }
    }

    public override void StopCurrentAction()
    {
        base.StopCurrentAction();

        // The base action stop runs first, then the state is forced to Idle and the weapon target
        // is dropped.
        State = BehaviourState.Idle;

        Weapon.RemoveTarget();
    }

    public void StopAllTimers()
    {
        AlertedTimer.Stop();
        AlertRelayTimer.Stop();
        IgnoreHumanAlertTimer.Stop();
        // Besides stopping every timer, this clears the fleeingExplosion flag.
        fleeingExplosion = false;
        FleeingTimer.Stop();
        ScaredTimer.Stop();
        FlipTimer.Stop();
        ScreamedTimer.Stop();
        TargetLostTimer.Stop();
    }

    void OnDespawned()
    {
		// The character leaves the kill condition before its saved state is restored.
		EndGameCondition.Instance.KillHumanCondition.Remove(this);
        Reset<ResetHumanBehaviour, HumanBehaviour>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var saved = new ResetHumanBehaviour();
        saved.Save(this);
        return saved;
    }

    protected partial class ResetHumanBehaviour : ResetCharacterBehaviour, IResetComponent<HumanBehaviour>
    {
        /// <summary>
        /// Only what the base class captures is saved; this class adds no fields of its own.
        /// </summary>
        public void Save(HumanBehaviour component)
        {
            base.Save(component);
        }
    }
}
