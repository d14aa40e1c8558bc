using UnityEngine;

/// <summary>Marks a character as a target of the level; killing it counts for the end of the game.</summary>
public class EndGameTarget : MonoBehaviour
{
    public bool Killed { get; private set; }

    public void KillTarget() => Killed = true;
}
