/*
 * Drives a tank-type zombie's reactions to its active mutation effect: dashing while running,
 * exploding when landing from a jump, attacking itself, exploding, screaming and sacrificing.
 * Base-class callbacks for hits, landings, attacks and getting stuck are overridden and branch on
 * Mutation.EffectType. Dash state is kept in dashTimer, Decelerating, DefaultSpeed and the pooled
 * dashBreaker, and EnableDash changes all of it together. FixedUpdate polls the dash timer to end
 * a dash. OnMutationStart must run before attacks or dashes, because it sets TankMutation and
 * spawns AttackTrigger; on despawn the reset helper pools both objects again.
 */
using System;
using Rotorz.Tile;
using UnityEngine;

[RequireComponent(typeof(TankAnimationController))]
public class TankBehaviour : ZombieBehaviour {
	[NonSerialized]
	public Trigger AttackTrigger;

	[NonSerialized]
	public TankMutation TankMutation;

	protected TankAnimationController TankAnimation;

	[NonSerialized]
	private GameObject dashBreaker;

	private Timer dashTimer;

	public override void OnMutationStart (CharacterMutation mutation, bool playAnimation) {
		base.OnMutationStart (mutation, playAnimation);
		TankMutation = Mutation.Transformation as TankMutation;
		// The ??= keeps a trigger spawned by an earlier mutation start; only Reset despawns and
		// clears it, so each life holds at most one trigger.
		AttackTrigger ??= GamePoolManager.Instance.Spawn(TankMutation.AttackTrigger, transform).GetComponent<Trigger>();

		DefaultAttackRange = Attacker.AttackRange;
	}

	protected override void OnAwake() {
		base.OnAwake();
		TankAnimation = AnimationController as TankAnimationController;
	}
		
	public override void InitializeDefaultSpeed() {
		if (Mover != null) {
			DefaultSpeed = MoveSpeed.Walk;
		}
	}


	/// <summary>
	/// Left empty, so base OnSpawn is not run for tanks.
	/// </summary>
	public override void OnSpawn(Parameters param) {

	}

	public override void SetStatic() {
		base.SetStatic();
		if (IsStatic) {
			TankAnimation.PlayStatic();
		}
	}

	public override void UnsetStatic() {
		base.UnsetStatic();
		Unfreeze();
		IgnoredByAttacker(false);
		EnableSenses(true);
	}

	public override void OnStuck() {
		if (Frozen) {
			return;
		}

		// The origin sits one unit behind the tank along its local right axis, and each cast is
		// 1.75 long, so every probe reaches 0.75 ahead. The four probes are at heights 0.5, 1.5,
		// 2.5 and 3.5.
		var orientation = transform.TransformDirection(Vector3.right);
		var origin = transform.position - orientation;
		if (IsStuckDestructible(origin + Vector3.up * 0.5f, orientation) || IsStuckDestructible(origin + Vector3.up * 1.5f, orientation) || IsStuckDestructible(origin + Vector3.up * 2.5f, orientation) || IsStuckDestructible(origin + Vector3.up * 3.5f, orientation)) {
			// Targeting its own transform feeds the self-attack path in OnTargetAcquired and
			// OnAttackHit, which breaks the blocking tile.
			Mover.Stop(false);
			Attacker.SetTarget(transform);
		} else {
			Mover.Move(Vectors.Invert(Mover.Orientation), MoveSpeed.None, false);
		}
	}

	public override void OnHitWall(Vector2 normal) {
		if (Mutation.EffectType == MutationType.Run) {
			// An airborne dash that hits a wall bounces off through an impulse along the wall
			// normal. A grounded dash instead ends and plays the stop animation.
			if (!Mover.IsGrounded) {
				Mover.ResetVelocity();
				Mover.Fall();
				Body.AddForce(normal, ForceMode2D.Impulse);
				return;
			}
			Mover.SnapHorizontalPosition();
			EnableDash(false);
			EnableSenses(false);
			TankAnimation.PlayDashStop(true);
		} else {
			base.OnHitWall(normal);
		}
	}

	private bool IsStuckDestructible(Vector2 origin, Vector2 direction) {
		if (Physics2D.RaycastNonAlloc(origin, direction, DetectionHelper.CastCheck, 1.75f, walls) > 0) {
			// Only the first hit in the shared CastCheck buffer is examined; its tile is the one
			// nearest the hit collider's position.
			TileIndex index = GameManager.Instance.GameplayTiles.ClosestTileIndexFromWorld(DetectionHelper.CastCheck[0].collider.transform.position);
			TileData data = GameManager.Instance.GameplayTiles.GetTileOrNull(index);
			return data != null && !data.Empty && data.GetUserFlag(Tile.UserFlag.Destructible);
		}
		return false;
	}

	public override void OnTargetAcquired() {
		if (!Frozen && Attacker.IsSelfAttack()) {
			Attacker.StartAttack();
		}
	}

	public override void OnAttackHit() {
		if (Frozen) {
			return;
		}

		if (Attacker.IsSelfAttack()) {
			AttackTrigger.StartManualTrigger ();
			// The tank damages itself by a tenth of its damage, for example 5 when Damage is 50.
			Attacker.ApplyDamage (Attacker.SelfTarget, Attacker.Damage * 0.1f, 0);
		} else {
			Attacker.AttackHit ();
		}
	}

	public override void OnAttackStop() {
		if (Frozen) {
			return;
		}

		// A self target, or a lost target, is dropped before the tank re-aims and walks on.
		if (Attacker.IsSelfAttack() || !Attacker.HasTarget()) {
			Attacker.RemoveTarget();
		}

		Attacker.Aim ();
		Mover.Move(DefaultSpeed, false);
	}

	public override void OnHitGround(float velocity) {
		if (Exploding) {
			return;
		}

		// Unfreezing comes before fall damage, and a fatal landing returns at once.
		Unfreeze();
		ApplyFallDamage(velocity);
		if (Health.IsDead) {
			return;
		}

		if (Mutation.EffectType == MutationType.Jump) {
			EnableSenses(false);
			Mover.Stop(false);
		} else if (Mutation.EffectType != MutationType.Run || Decelerating) {
			if (Decelerating) {
				StopDash ();
			} else {
				EnableSenses(true);
				Mover.Stop(false);
			}
		}
	}

	public override void AfterHitGround() {
		if (Mutation.EffectType != MutationType.Run) {
			EnableSenses(true);
		}
		Mover.Move(DefaultSpeed, true);
	}

	protected override void CancelClimb() {
		ZombieAnimation.ResetStepping ();
		Mover.Fall ();
	}

	public override void StopJump() {
		base.StopJump();
		TankMutation.TankJumpExplosion.CreateGameObject(transform);
	}

	public override void StartSpit() {
	}

	public override void OnSpit() {
		SpitMutation.Tank.LaunchProjectile(transform);
	}

	public override void OnDamage(Parameters lastDamages = null) {
		if (Frozen) {
			return;
		}

		// Under the Explode effect, any damage kills at once and credits the attacker named in the
		// damage parameters.
		if (Mutation.EffectType == MutationType.Explode) {
			Assailant = lastDamages.GetValue<Transform>("Attacker").GetComponentInChildren<Attacker>();
			var type = lastDamages.GetValue<DamageType>("DamageType");
			Health.Kill(Assailant.SelfTarget, type);
		}
	}

	public override void ApplyScreamerEffect (ScreamerMutation mutation) {
		Freeze(true);
		EnableSenses(false);
		Attacker.RemoveTarget();
		Mover.Stop ();
	}

	public override void ApplySacrificeEffect (SacrificeMutation mutation) {
		Sacrifice (TankMutation.DnaGain);
	}

	public override void ApplyBoomerEffect (BoomerMutation mutation) {
		AlertExplosion(mutation);
		Explode (TankMutation.Explosion);
	}

	public override void ApplyRunnerEffect (RunnerMutation mutation) {
		EnableDash (true);
		TankAnimation.PlayDashStart ();
	}

	public void TankScream() {
		var obj = TankMutation.TankScream.CreateGameObject (transform);
		var detection = obj.GetComponent<BoxDetection>();
		detection.Origin = Vision.transform;
		detection.CheckObstaclesOrigin = Vision.transform;
		// The box is pushed forward by half its width plus 0.5; a width of 4 gives an offset of
		// 2.5, so the box covers 0.5 to 4.5 ahead.
		detection.Offset = transform.TransformDirection(new Vector3 (TankMutation.TankScreamSize.x / 2f + 0.5f, 0));
		detection.Size = TankMutation.TankScreamSize;
	}

	public void DashSlide() {
		Decelerating = true;
	}

	public void StartDash() {
		// Only this starts the timer that FixedUpdate watches; EnableDash(true) stops it.
		dashTimer.Start(TankMutation.DashDuration);
		Mover.SetSpeed (DefaultSpeed, false);
		dashBreaker = TankMutation.SpawnDashBreaker (this, new Vector2 (2.25f, 2.9f), new Vector2(0.7f, 1.5f));
	}

	public void StopDash() {
		Mutation.CancelEffect ();
		EnableDash (false);
	}

	public override void CancelRunnerEffect () {
		EnableDash (false);
	}

	public override void OnFall() {
		if (Mutation.EffectType == MutationType.Run) {
			IgnoredByAttacker(false);
		} else {
			base.OnFall();
		}
	}

	public override void AfterStepping(bool move) {
		EnableSenses(true);
		if (move) {
			Mover.Move (MoveSpeed.None, true);
			// The cast starts 1.2 above the feet and is 1.5 long, so the tank can snap down onto
			// ground up to 0.3 below.
			if (Physics2D.RaycastNonAlloc (transform.position + Vector3.up * 1.2f, Vector2.down, DetectionHelper.CastCheck, 1.5f, Mover.GroundLayers) > 0) {
				transform.position = DetectionHelper.CastCheck [0].point;
			}
			Mover.IsGrounded = true;
		}
	}

	public void AfterDash() {
		Mutation.CancelEffect ();
		EnableDash (false);
		// EnableDash(false) has just reset DefaultSpeed to Walk, so this resumes walking.
		Mover.Move (DefaultSpeed, false);
	}

	private void EnableDash(bool state) {
		Mover.Stop(false);
		// Senses are off while dashing and back on when the dash ends; the mover, the timer and
		// deceleration are reset both ways.
		EnableSenses(!state);
		DefaultSpeed = state ? MoveSpeed.Run : MoveSpeed.Walk;
		dashTimer.Stop();
		Decelerating = false;
		if (!state) {
			DespawnDashBreaker();
		}
	}

	private static LayerMask walls = 1 << 15;
	private void FixedUpdate() {
		var effect = Mutation.EffectType;
		if (effect == MutationType.Run) {
			if (Decelerating) {
				Mover.DecelerateTo(MoveSpeed.None, 6.5f);
			}
			// Completion waits while the tank is stepping. Stopping the timer makes the end of the
			// dash handled only once.
			if (Mover.State != MoveableState.Stepping && dashTimer.IsComplete()) {
				dashTimer.Stop();
				if (Mover.IsGrounded) {
					TankAnimation.PlayDashStop (false);
				} else {
					AfterDash();
				}
			}
		}
	}

	private void DespawnDashBreaker() {
		// The null check makes repeated calls harmless, since EnableDash, Reset and others all
		// call it.
		if (dashBreaker != null) {
			GamePoolManager.Instance.Despawn(dashBreaker.transform);
			dashBreaker = null;
		}
	}

	private void OnDespawned() {
		Reset<ResetTankBehaviour, TankBehaviour>(this);
	}

	protected class ResetTankBehaviour : ResetZombieBehaviour, IResetComponent<TankBehaviour> {
		public void Save(TankBehaviour component) {
			base.Save(component);
		}

		public void Reset(TankBehaviour component) {
			base.Reset(component);

			// Pooled helpers and dash state are cleared so a reused instance starts with no
			// leftover trigger, breaker or deceleration.
			component.TankMutation = null;
			component.dashTimer.Stop();
			component.Decelerating = false;
			component.DespawnDashBreaker();
			if (component.AttackTrigger != null) {
				GamePoolManager.Instance.Despawn(component.AttackTrigger.transform);
				component.AttackTrigger = null;
			}
		}
	}

	public override IResetComponent<BaseComponent> Save() {
			// The snapshot taken here is what the reset helper restores from when the tank is
			// despawned.
			var saved = new ResetTankBehaviour();
			saved.Save(this);
			return saved;
	}
}
