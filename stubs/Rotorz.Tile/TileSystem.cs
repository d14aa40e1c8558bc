// Stand-in for the Rotorz tile system: a grid of tile data with user flags that the host paints.
// A painted solid tile gets a game object with a box collider on the grid's layer, so rays hit it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rotorz.Tile
{
    public struct TileIndex
    {
        public int row, column;
        public TileIndex(int row, int column) { this.row = row; this.column = column; }
    }

    public class TileData
    {
        public bool Empty { get; set; }
        public int UserFlags;
        public GameObject gameObject;

        /// <summary>User flags are numbered 1 to 16.</summary>
        public bool GetUserFlag(int flag) => (UserFlags & (1 << (flag - 1))) != 0;
    }

    public class TileSystem : MonoBehaviour
    {
        public int RowCount = 32, ColumnCount = 64;
        public float CellSize = 1;
        public int Layer = 15;
        readonly Dictionary<TileIndex, TileData> tiles = new Dictionary<TileIndex, TileData>();

        /// <summary>Row 0 and column 0 start at the system's position; rows go up.</summary>
        public TileIndex ClosestTileIndexFromWorld(Vector3 worldPoint)
        {
            var local = worldPoint - transform.position;
            return new TileIndex(
                Math.Clamp((int)Math.Floor(local.y / CellSize), 0, RowCount - 1),
                Math.Clamp((int)Math.Floor(local.x / CellSize), 0, ColumnCount - 1));
        }

        public TileData GetTileOrNull(TileIndex index) => tiles.TryGetValue(index, out var tile) ? tile : null;

        public TileData PaintTile(TileIndex index, bool solid, params int[] userFlags)
        {
            EraseTile(index);
            var tile = tiles[index] = new TileData();
            foreach (var flag in userFlags) tile.UserFlags |= 1 << (flag - 1);
            if (solid)
            {
                tile.gameObject = new GameObject($"Tile {index.row},{index.column}") { layer = Layer };
                tile.gameObject.transform.SetParent(transform);
                tile.gameObject.transform.position = transform.position + new Vector3((index.column + 0.5f) * CellSize, (index.row + 0.5f) * CellSize);
                tile.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(CellSize, CellSize);
            }
            return tile;
        }

        public void EraseTile(TileIndex index)
        {
            if (!tiles.Remove(index, out var tile)) return;
            if (tile.gameObject != null) Destroy(tile.gameObject);
        }
    }
}
