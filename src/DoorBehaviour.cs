/// <summary>A door that opens when interacted with, unless locked.</summary>
public class DoorBehaviour : BaseBehaviour
{
    public bool Locked;
    public InteractableState State;

    public bool Open()
    {
        if (Locked) return false;
        State = InteractableState.Active;
        return true;
    }
}
