/*
 * Tracks a character's mutations. Mutate records a tank transformation and the effect type, then
 * hands the mutation to the behaviour to start and apply; CancelEffect asks the behaviour to undo
 * the effect and clears the type.
 */
using UnityEngine;

/// <summary>The mutations a character runs: its transformation and the effect in progress.</summary>
public class Mutation : MonoBehaviour
{
    public CharacterMutation Transformation { get; private set; }
    public MutationType EffectType { get; private set; }

    private CharacterBehaviour Behaviour => GetComponent<CharacterBehaviour>();

    /// <summary>
    /// One effect at a time: a mutation is refused while any effect runs, or when the character is
    /// dead.
    /// </summary>
    public bool CanUseMutation(CharacterMutation mutation) =>
        mutation != null && EffectType == MutationType.None && !Behaviour.Health.IsDead;

    public void Mutate(CharacterMutation mutation)
    {
        // Only a tank mutation becomes the transformation; other mutations leave it as it was.
        if (mutation is TankMutation) Transformation = mutation;
        EffectType = mutation.EffectType;
        Behaviour.OnMutationStart(mutation, true);
        Behaviour.ApplyMutationEffect(mutation);
    }

    public void CancelEffect()
    {
        Behaviour.CancelMutationEffect();
        EffectType = MutationType.None;
    }
}
