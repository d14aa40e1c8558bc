public class SpitMutation : CharacterMutation
{
    /// <summary>The launcher a tank spits with.</summary>
    public SpitProjectileLauncher Tank = new SpitProjectileLauncher();
}
