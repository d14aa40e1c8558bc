using UnityEngine;

public class CharacterMutation : ScriptableObject
{
    /// <summary>The effect the mutation runs while it lasts.</summary>
    public MutationType EffectType;
}
