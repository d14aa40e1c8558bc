/// <summary>
/// Animation controller for zombies; ResetStepping returns to the Idle state.
/// </summary>
public class ZombieAnimationController : CharacterAnimationController
{
    public void ResetStepping() => Play("Idle");
}
