/// <summary>
/// A mutation whose effect type is set to Run when it is constructed.
/// </summary>
public class RunnerMutation : CharacterMutation
{
    public RunnerMutation() => EffectType = MutationType.Run;
}
