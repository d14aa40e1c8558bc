/// <summary>
/// Gives access to a Character's secondary parts, each looked up on the character at the moment it
/// is read.
/// </summary>
public class CharacterComponents
{
    private readonly Character character;

    public CharacterComponents(Character character) => this.character = character;

    public Stopper Stopper => character.GetComponent<Stopper>();
    public Patroller Patroller => character.GetComponent<Patroller>();
    public Interact Interact => character.GetComponent<Interact>();
    /// <summary>
    /// AlertZone is a child object that is created when it is missing.
    /// </summary>
    public Trigger AlertZone => character.Child<Trigger>("AlertZone");
    public AlertReporter AlertReporter => character.GetComponent<AlertReporter>();
    public PhysicObjectThrower PhysicObjectThrower => character.GetComponent<PhysicObjectThrower>();
    public CharacterSignalProxy CharacterSignalProxy => character.GetComponent<CharacterSignalProxy>();
    public CharacterCapsule Capsule => character.GetComponent<CharacterCapsule>();
}
