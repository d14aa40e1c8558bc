public class TankAnimationController : ZombieAnimationController
{
    private TankBehaviour Tank => GetComponent<TankBehaviour>();

    public void PlayStatic() => Play("Static");
    public void PlayDashStart() => Play("DashStart", Tank.StartDash);

    /// <summary>Against a wall the dash stops dead; otherwise the tank slides to a halt first.</summary>
    public void PlayDashStop(bool hitWall)
    {
        if (!hitWall) Tank.DashSlide();
        Play("DashStop", Tank.AfterDash);
    }
}
