using System;
using UnityEngine;

/// <summary>Moves the body along its facing at the speed asked, and turns it.</summary>
public class Mover : MonoBehaviour
{
    public float WalkSpeed = 1.5f, RunSpeed = 4, SprintSpeed = 6;
    public Timer StepTimer = new Timer { Duration = 0.5f };
    public bool IsGrounded { get; set; } = true;
    public bool Stepping { get; set; }
    public bool OnMovingObject { get; set; }
    public bool MoveOnStart;
    public LayerMask GroundLayers = 1 << 8;
    public MoveSpeed CurrentSpeed { get; private set; }
    private float velocity;

    /// <summary>A frozen character (dead, static) stands, whatever its speed.</summary>
    public MoveableState State =>
        Stepping ? MoveableState.Stepping
        : !IsGrounded ? MoveableState.Falling
        : CurrentSpeed == MoveSpeed.None || Behaviour.Frozen ? MoveableState.Stand : MoveableState.Moving;

    public Vector3 Orientation => transform.right;

    private CharacterBehaviour Behaviour => GetComponent<CharacterBehaviour>();

    private void Update()
    {
        if (Stepping && StepTimer.IsComplete()) GetComponent<Character>().AfterStepping(true);
        else if (State == MoveableState.Moving) transform.position += Orientation * (velocity * Time.deltaTime);
    }

    /// <summary>Returns the speed it had; the flag says whether the behaviour hears of the change.</summary>
    public MoveSpeed Stop(bool notify = true)
    {
        var speed = CurrentSpeed;
        SetSpeed(MoveSpeed.None, notify);
        return speed;
    }

    public void Move(MoveSpeed speed, bool notify = true) => SetSpeed(speed, notify);

    /// <summary>The speed is set before the turn, so what the turn causes (a cornered stop) stands.</summary>
    public void Move(Vector3 orientation, MoveSpeed speed, bool notify)
    {
        SetSpeed(speed, notify);
        Face(orientation);
    }

    public void MoveToward(Vector3 position, MoveSpeed speed) => Move(position - transform.position, speed, true);
    public void MoveOpposite(Vector3 position, MoveSpeed speed) => Move(transform.position - position, speed, true);
    public void LookToward(Vector3 position) => Face(position - transform.position);
    public void InvertOrientation() => Face(Vectors.Invert(Orientation));

    public void SetSpeed(MoveSpeed speed, bool notify)
    {
        velocity = SpeedOf(speed);
        if (speed == CurrentSpeed) return;
        CurrentSpeed = speed;
        if (notify) Behaviour.OnSpeedChange();
    }

    /// <summary>Slows down at the rate given, in units a second each second, until the speed is reached.</summary>
    public void DecelerateTo(MoveSpeed speed, float rate)
    {
        velocity = Math.Max(SpeedOf(speed), velocity - rate * Time.fixedDeltaTime);
        if (velocity <= SpeedOf(speed)) CurrentSpeed = speed;
    }

    public void Fall() => IsGrounded = false;

    public void CanStepOver()
    {
        Stepping = true;
        StepTimer.Start();
    }

    public void ResetVelocity() => GetComponent<Rigidbody2D>().velocity = Vector2.zero;

    /// <summary>Aligns the body on the grid's columns, so it stands flush against the wall it hit.</summary>
    public void SnapHorizontalPosition()
    {
        var position = transform.position;
        transform.position = new Vector3((float)Math.Round(position.x * 2) / 2, position.y, position.z);
    }

    private float SpeedOf(MoveSpeed speed) =>
        speed == MoveSpeed.Walk ? WalkSpeed : speed == MoveSpeed.Run ? RunSpeed : speed == MoveSpeed.Sprint ? SprintSpeed : 0;

    private void Face(Vector3 direction)
    {
        if (Math.Abs(direction.x) < 1e-4f || (direction.x < 0) == (Orientation.x < 0)) return;
        transform.localRotation = Quaternion.Euler(0, direction.x < 0 ? 180 : 0, 0);
        Behaviour.OnDirectionChange();
    }
}
