/// <summary>
/// A mutation that adds nothing to CharacterMutation.
/// </summary>
public class ScreamerMutation : CharacterMutation { }
