using UnityEngine;

/// <summary>The human's guard stance that stops zombies running into it.</summary>
public class Stopper : MonoBehaviour
{
    public void SetActive(bool active) => enabled = active;
}
