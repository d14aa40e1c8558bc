/// <summary>
/// Names the tile user flag that marks a tile as destructible.
/// </summary>
public static class Tile
{
    public static class UserFlag
    {
        public const int Destructible = 1;
    }
}
