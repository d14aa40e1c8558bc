using UnityEngine;

/// <summary>Walks the character's patrol; the level starts it, the behaviour interrupts and resumes it.</summary>
public class Patroller : MonoBehaviour
{
    public enum PatrolState { None, Acting, Interrupted, Following, Pushed }

    public PatrolState State { get; set; }

    private CharacterBehaviour Behaviour => GetComponent<CharacterBehaviour>();

    /// <summary>The level starts the patrol: the behaviour hears of it, and the character walks at its default speed.</summary>
    public void StartPatrol(bool ignoreSenses)
    {
        State = PatrolState.Acting;
        Behaviour.OnStartPatrol(ignoreSenses);
        Behaviour.Mover.Move(Behaviour.DefaultSpeed);
    }

    public void Interrupt()
    {
        if (State != PatrolState.None) State = PatrolState.Interrupted;
    }

    public void Resume()
    {
        if (State != PatrolState.Interrupted) return;
        State = PatrolState.Acting;
        Behaviour.Mover.Move(Behaviour.DefaultSpeed);
    }

    /// <summary>A patrol that followed or was pushed goes on once landed.</summary>
    public void OnHitGround()
    {
        State = PatrolState.Interrupted;
        Resume();
    }
}
