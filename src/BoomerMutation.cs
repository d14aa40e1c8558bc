public class BoomerMutation : CharacterMutation
{
    /// <summary>Humans within this radius are warned before the explosion.</summary>
    public float Radius = 4;

    public BoomerMutation() => EffectType = MutationType.Explode;
}
