/// <summary>
/// Scene singleton holding the kill-human condition; created on first access.
/// </summary>
public class EndGameCondition : ComponentSingleton<EndGameCondition>
{
    public KillHumanCondition KillHumanCondition { get; } = new KillHumanCondition();
}
