/// <summary>
/// Level-wide singleton holding whether the dead may rise again.
/// </summary>
public class LevelSettings : ComponentSingleton<LevelSettings>
{
    public bool AllowRiseFromTheDead;
}
