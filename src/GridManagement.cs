/*
 * Static helpers that map 2D positions onto a grid of 500 by 500 unit tiles. A position is divided
 * by the tile size and truncated to a cell index. An index can be clamped into the map, and an
 * index maps back to the centre of its tile.
 */
using UnityEngine;

public class GridManagement : MonoBehaviour
{
    public static Vector2 MapSize = new Vector2(500,500);
    public static Vector2 TileSize = new Vector2(1,1);

    public static Vector2 TransformPositionToGridIndex(Vector2 position)
    {
        Vector2 gridIndex = new Vector2((int)(position.x / TileSize.x), (int)(position.y / TileSize.y));

        return gridIndex;
    }

    public static Vector2 ClampGridIndex(Vector2 gridIndex)
    {
        // With the 500 by 500 map, (-3, 612) clamps to (0, 499).
        return new Vector2((int)Mathf.Clamp(gridIndex.x, 0,MapSize.x-1), (int)Mathf.Clamp(gridIndex.y, 0, MapSize.y-1));
    }

    public static Vector2 GetGridIndexPosInWorldSpace(Vector2 gridIndex)
    {
        Vector2 pos = new Vector2(gridIndex.x * TileSize.x, gridIndex.y * TileSize.y);
        pos += new Vector2(0.5f * TileSize.x, 0.5f * TileSize.y);
        pos += new Vector2(0f, 0f);
       
        return pos;
    }
}
