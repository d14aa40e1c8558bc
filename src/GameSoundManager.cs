public class GameSoundManager : ComponentSingleton<GameSoundManager>
{
    /// <summary>The level's alert level, which the alert music follows.</summary>
    public int AlertLevel { get; private set; }

    public void UpdateAlert(int delta) => AlertLevel += delta;
}
