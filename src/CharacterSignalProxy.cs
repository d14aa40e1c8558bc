using System;
using UnityEngine;

/// <summary>Passes the character's signals on to whoever listens (level scripting, effects).</summary>
public class CharacterSignalProxy : MonoBehaviour
{
    public event Action<string> Signal;

    public void SendAlerted() => Signal?.Invoke("Alerted");
    public void SendScared() => Signal?.Invoke("Scared");
    public void SendScreamed() => Signal?.Invoke("Screamed");
}
