using UnityEngine;

/// <summary>The character's entry point: holds its parts and passes what they report to its behaviour.</summary>
public class Character : MonoBehaviour
{
    public CharacterComponents Components { get; private set; }
    public CharacterBehaviour Behaviour => GetComponent<CharacterBehaviour>();

    private void Awake() => Components = new CharacterComponents(this);

    public void OnTargetLost() => Behaviour.OnTargetLost();
    public void OnScared() => Behaviour.OnScared();
    public void OnIdle() => Behaviour.OnIdle();
    public void OnAlert(GameObject alert, Vector3 position, float radius) => Behaviour.OnAlert(alert, position, radius);
    public void AfterStepping(bool move) => Behaviour.EndStepping(move);
}
