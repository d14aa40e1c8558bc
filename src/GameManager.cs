/*
 * Scene singleton holding the gameplay tile system, which is set when the level is built.
 */
using Rotorz.Tile;

public class GameManager : ComponentSingleton<GameManager>
{
    public TileSystem GameplayTiles;
}
