using System.Collections.Generic;

/// <summary>The end-game condition of killing the level's humans: which humans count, and how many were killed.</summary>
public class KillHumanCondition
{
    public readonly List<HumanBehaviour> Humans = new List<HumanBehaviour>();
    public int Killed { get; private set; }

    public void Add(HumanBehaviour human)
    {
        if (!Humans.Contains(human)) Humans.Add(human);
    }

    public void Remove(HumanBehaviour human) => Humans.Remove(human);

    public void Kill(HumanBehaviour human)
    {
        if (Humans.Remove(human)) Killed++;
    }
}
