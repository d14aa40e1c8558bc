/// <summary>
/// Singleton holding the DNA total, which GainDna adds to.
/// </summary>
public class MutationSelector : ComponentSingleton<MutationSelector>
{
    public int Dna { get; private set; }

    public void GainDna(int amount) => Dna += amount;
}
