/*
 * Holds the level's tile grid and the tools to look it up and draw it. In Awake the component
 * registers itself as the shared instance, creates its helpers and sizes the tile array. In Start
 * it fills one GridTile per cell, row by row, and stores each level object in the tile under its
 * position, on that object's layer. GridTools converts world or screen points into cell indices
 * and snapped grid positions. GridDisplay draws the grid lines and the coloured squares used for
 * selection. Both helpers take the grid's size and tile size once, in Init, and return neutral
 * values until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Renvevo.Level;

public class GridTile
{
    public uint                     x               = 0;
    public uint                     y               = 0;
    /// <summary>
    /// Holds one slot per layer index; RegisterBrick puts a level object into the slot of its
    /// layer, and empty slots stay null.
    /// </summary>
    public Renvevo.Level.LevelObjectInstance[]  levelEntities   = null;
    public bool                     usedForFerr2D = false;
    /// <summary>
    /// Created with two slots, each null until assigned.
    /// </summary>
    public Renvevo.Level.LevelGround.Object[] GroundObject { get; set; }

    /// <summary>
    /// Adds half a tile to the stored cell coordinates: with a tile size of 1, tile (3, 2) gives
    /// (3.5, 2.5). The value is read through GridManager.Instance, so that instance must exist.
    /// </summary>
    public Vector2  WorldPos        { get { return new Vector2((float)x + (float)GridManager.Instance.TileSize * 0.5f, (float)y + (float)GridManager.Instance.TileSize * 0.5f); } }

    public GridTile()
    {
        x = 0;
        y = 0;

        // This constructor sizes the layer slots from the number of object layers in the level
        // data, while the positioned constructor below uses Settings.layerCount.
        levelEntities = new LevelObjectInstance[Settings.levelData.objectInstance.Length];
        for (int i = 0; i < levelEntities.Length; ++i)
        {
            levelEntities[i] = null;
        }

        GroundObject = new LevelGround.Object[2];
    }

    /// <summary>
    /// InitGridData uses this constructor for every cell of the grid.
    /// </summary>
    public GridTile(uint p_x, uint p_y)
    {
        x = p_x;
        y = p_y;

        levelEntities = new LevelObjectInstance[Settings.layerCount];
        for (int i = 0; i < levelEntities.Length; ++i)
        {
            levelEntities[i] = null;
        }

        GroundObject = new LevelGround.Object[2];
    }
}

public class GridManager : MonoBehaviour
{
    #region Serializable members
    [Header("Grid Information")]
    [SerializeField, Tooltip("How big one square on the grid should be.")]
    private uint    tileSize;
    [Header("Grid Display")]
    [SerializeField, Tooltip("How thin the lines can become when zoomed to the max.")]
    private float   minLineWidth;
    [SerializeField, Tooltip("How thick the lines can become when unzoomed to the max.")]
    private float   maxLineWidth;
    [SerializeField, Tooltip("The color of the lines to display")]
    private Color   lineColor;
    [SerializeField, Tooltip("The square that will be used when drawing colored square tips")]
    private GameObject coloredSquarePrefab;
    [SerializeField, Tooltip("The grid")]
    private static GridTile[]   grid;

    #endregion
    /// <summary>
    /// Must be assigned before Start, because InitializeLast reads the zoom limits from it.
    /// </summary>
    public CameraBehaviour cameraBehaviour;

    /// <summary>
    /// Every grid line created by GridDisplay.AddLine takes its material from this field, through
    /// Instance.
    /// </summary>
    public Material spriteDefaultSnap;

    #region Private members
    private GridDisplay         gridDisplay     = null;
    private GridTools           gridTools       = null;
    /// <summary>
    /// Row-major cell index, read through the static width and Instance. With a width of 500 and a
    /// tile size of 1, cell (3, 2) gives 2 * 500 + 3 = 1003. It gives the right index only while
    /// Instance is this component.
    /// </summary>
    private Func<float, float, int> GridIndex = (x,y) => (int)(y * (GridWidth/Instance.TileSize) + x);
    #endregion

    #region Properties
    public static GridManager   Instance        { get; private set; }
    /// <summary>
    /// Read from the level data on every call. The grid array keeps the size it had when Initialize
    /// ran, so a change in level size needs ReInitialize.
    /// </summary>
    public static uint          GridWidth       { get { return (uint)Settings.levelData.levelWidth; } }
    public static uint          GridHeight      { get { return (uint)Settings.levelData.levelHeight; } }
    public uint                 TileSize        { get { return tileSize; } private set { tileSize = value; } }
    public float                MinLineWidth    { get { return minLineWidth; } private set { minLineWidth = value; } }
    public float                MaxLineWidth    { get { return maxLineWidth; } private set { maxLineWidth = value; } }
    public Color                LineColor       { get { return lineColor; } private set { lineColor = value; } }
    public static GridTile[]    Grid            { get { return grid; } private set { grid = value; } }

    // Display
    public GridDisplay          GridDisplay     { get { return gridDisplay; } private set { gridDisplay = value; } }

    // Tools
    public GridTools            GridTools       { get { return gridTools; } private set { gridTools = value; } }
    #endregion

    #region Unity methods
    /// <summary>
    /// After Awake the array exists, but every entry stays null until Start runs InitGridData.
    /// </summary>
    private void Awake()
    {
        Initialize();
    }

    private void Start()
    {
        InitializeLast();
    }
    #endregion

    #region Public methods
    /// <summary>
    /// The display root exists only after InitializeLast has run; before that this call has no
    /// object to toggle.
    /// </summary>
    public void Display(bool value)
    {
        gridDisplay.SceneEntryPoint.SetActive(value);
    }

    /// <summary>
    /// Accepts a point lying exactly on the far edge and returns the last tile for it, while the
    /// flags report that edge. A point beyond the grid returns null, but the flags have already
    /// been written.
    /// </summary>
    public GridTile GridTileFromWorldPos(Vector3 p_worldPos, out bool outsideGridX, out bool outsideGridY)
    {
        // The flags mark a point on the grid's far edge, measured from the grid's position as the
        // bounds test below is.
        outsideGridX = p_worldPos.x >= transform.position.x + GridWidth;
        outsideGridY = p_worldPos.y >= transform.position.y + GridHeight;

        // The upper tests use > rather than >=, so a point exactly at start + width still gets
        // through to the index step.
        if (p_worldPos.x < transform.position.x || p_worldPos.x > transform.position.x + GridWidth || p_worldPos.y < transform.position.y || p_worldPos.y > transform.position.y + GridHeight)
            return null;
            
        // Example: a grid at 0, 10 wide, tile size 1, and x = 10. This gives outsideGridX true, so
        // the column is 10 - 1 = 9.
        int gridTileX   = outsideGridX ? (int)((p_worldPos.x - transform.position.x) / tileSize) - 1 : (int)((p_worldPos.x - transform.position.x) / tileSize);
        int gridTileY   = outsideGridY ? (int)((p_worldPos.y - transform.position.y) / tileSize) - 1 : (int)((p_worldPos.y - transform.position.y) / tileSize);

        // Only the upper end is checked; the bounds test above has already ruled out negative
        // coordinates.
        if (GridIndex(gridTileX, gridTileY) >= grid.Length)
            return null;
        else
            return grid[GridIndex(gridTileX, gridTileY)];
    }

    /// <summary>
    /// Unlike the overload above, this excludes the far edges and returns null for them.
    /// RegisterBrick reaches this overload, because its Vector3 argument converts to Vector2 and
    /// the z value is dropped.
    /// </summary>
    public GridTile GridTileFromWorldPos(Vector2 val_pos)
    {
        if (val_pos.x < transform.position.x || val_pos.x >= transform.position.x + GridWidth || val_pos.y < transform.position.y || val_pos.y >= transform.position.y + GridHeight)
            return null;

        // The cast runs before the division, so the division is on integers. With an offset of 7.8
        // and a tile size of 2, the cast gives 7, and 7 / 2 gives column 3.
        uint x  = (uint)(val_pos.x - transform.position.x) / tileSize;
        uint y  = (uint)(val_pos.y - transform.position.y) / tileSize;
        
        return grid[GridIndex(x,y)];
    }

    /// <summary>
    /// Returns the tile's lower corner, tile coordinates times tile size, without adding the grid's
    /// position. GridTile.WorldPos instead adds half a tile.
    /// </summary>
    public Vector2 WorldPosFromGridTile(GridTile val_gridTile)
    {
        Vector2 worldPos    = new Vector2(val_gridTile.x * tileSize, val_gridTile.y * tileSize);
        
        return worldPos;
    }
    #endregion

    /// <summary>
    /// The order matters: Initialize allocates the array and InitializeLast fills it. The previous
    /// GridTools and GridDisplay child objects are destroyed before new ones are created.
    /// </summary>
    public void ReInitialize()
    {
        // Destroy takes effect at the end of the frame, so the old child objects stay in the scene
        // briefly next to the new ones.
        Destroy(gridTools.SceneEntryPoint);
        Destroy(gridDisplay.SceneEntryPoint);
        Initialize();
        InitializeLast();
    }
    #region Private methods
    /// <summary>
    /// tileSize must be nonzero, because it divides GridWidth and GridHeight as unsigned integers.
    /// </summary>
    private void Initialize()
    {
        Instance    = this;

        gridTools   = new GridTools();
        gridDisplay = new GridDisplay();
        
        // Integer division drops partial tiles. With a size of 501 by 300 and a tile size of 2,
        // the array holds 250 * 150 = 37500 tiles.
        grid        = new GridTile[(GridWidth / tileSize) * (GridHeight / tileSize)];
    }
    
    /// <summary>
    /// GridDisplay.Init draws lines straight away, and AddLine reads GridManager.Instance.
    /// Initialize has set that by the time this runs.
    /// </summary>
    private void InitializeLast()
    {
        InitGridData();

        /*********************/
        /** Initialize Grid **/
        // Min & Max when zooming the camera
        float zoomMin = cameraBehaviour.mobileZoomDistMin;
        // These zoom values are passed to GridDisplay as its zoom range and starting zoom.
        float zoomMax = cameraBehaviour.mobileZoomDistMax;
        float zoomDef = cameraBehaviour.mobileZoomDistDefault;

        // Grid Tools
        GameObject sceneEntryPoint = new GameObject("GridTools");
        sceneEntryPoint.transform.SetParent(gameObject.transform, false);
        // Both child roots sit at local zero, so their world position equals this object's
        // position. GridTools uses that position as the grid's origin.
        sceneEntryPoint.transform.localPosition     = Vector3.zero;
        sceneEntryPoint.transform.localEulerAngles  = Vector3.zero;
        sceneEntryPoint.transform.localScale        = Vector3.one;

        // GridTools gets the level size in world units and the tile size; it works out the column
        // count itself.
        gridTools.Init(sceneEntryPoint, GridWidth, GridHeight, tileSize);

        // Grid Display
        sceneEntryPoint = new GameObject("GridDisplay");
        sceneEntryPoint.transform.SetParent(gameObject.transform, false);
        sceneEntryPoint.transform.localPosition     = Vector3.zero;
        sceneEntryPoint.transform.localEulerAngles  = Vector3.zero;
        sceneEntryPoint.transform.localScale        = Vector3.one;

        // GridDisplay.Init builds all the lines at once, through RegenerateGrid.
        gridDisplay.Init(   sceneEntryPoint, GridWidth, GridHeight, tileSize, minLineWidth, maxLineWidth, 
                            lineColor, zoomMin, zoomMax, zoomDef, coloredSquarePrefab);

        // The grid starts hidden; Display(true) shows it.
        Instance.Display(false);
        /*********************/
    }

    private void InitGridData()
    {
        for (uint x = 0; x < GridWidth / tileSize ; x++)
        {
            for (uint y = 0; y < GridHeight / tileSize; y++)
            {
                // This row-major index matches the GridIndex lambda, so lookups land on the tile
                // built here.
                uint index = y * (GridWidth / tileSize) + x;
                grid[index] = new GridTile(x,y);
                
            }
        }

        // Runs after every tile exists, so RegisterBrick finds a tile for each object inside the
        // grid.
        for (int layerIndex = 0; layerIndex < Settings.levelData.objectInstance.Length; layerIndex++)
        {
            foreach (LevelObjectInstance daBrick in Settings.levelData.objectInstance[layerIndex].ToArray())
            {
                RegisterBrick(daBrick, layerIndex);
            }
        }
    }

    /// <summary>
    /// Objects outside the grid are skipped. val_layer must be below the length of the tile's
    /// levelEntities array. A second object in the same tile and layer replaces the first.
    /// </summary>
    public void RegisterBrick(LevelObjectInstance BrickInstance, int val_layer)
    {
        GridTile gridTile = GridTileFromWorldPos(new Vector3(BrickInstance.x, BrickInstance.y, 0));
        
        if (gridTile != null && gridTile.levelEntities != null)
        {
            // The tile is found from the object's x and y only, so the object lands in the tile
            // that contains that point.
            gridTile.levelEntities[val_layer] = BrickInstance;
        }
    }
    #endregion
}

/// <summary>
/// Does grid arithmetic only, on the size passed to Init. Its origin is the world position of
/// SceneEntryPoint. Index results are row-major: row times column count, plus column.
/// </summary>
public class GridTools
{
    #region Public members
    /// <summary>
    /// COUNT is not a rule; passed to SnapPointFromWorldPos, it falls to the default case and gives
    /// (0, 0).
    /// </summary>
    public enum SnapRule
    {
        NEAREST,
        FLOOR,
        CEIL,
        COUNT
    }
    #endregion
    
    #region Private memebers
    /// <summary>
    /// Until Init sets this, every query returns null, 0 or a zero vector; Shutdown clears it
    /// again.
    /// </summary>
    private bool            valid                       = false;
    private GameObject      sceneEntryPoint             = null;
    private uint            width                       = 0;
    private uint            height                      = 0;
    private uint            tileSize                    = 0;
    #endregion
    #region Properties
    public GameObject       SceneEntryPoint             { get { return sceneEntryPoint; } private set { sceneEntryPoint = value; } }
    #endregion

    #region Public methods
    public void Init(GameObject p_sceneEntryPoint, uint p_width, uint p_height, uint p_tileSize)
    {
        sceneEntryPoint     = p_sceneEntryPoint;
        width               = p_width;
        height              = p_height;
        tileSize            = p_tileSize;

        valid               = true;
    }

    public void Shutdown()
    {
        sceneEntryPoint     = null;
        width               = 0;
        height              = 0;
        tileSize            = 0;

        valid               = false;
    }

    // Get Indexies from world position
    public uint[] IndicesFromWorldPos(float p_x, float p_y, bool p_clampPos = true)
    {
        // Check VALID
        if (valid)
        {
            // The entry point's world position is the grid's lower corner.
            Vector3 gridStart = SceneEntryPoint.transform.position;

            uint[] indices  = new uint[2];

            // Check to see if should clamp position or not
            if (!p_clampPos)
            {
                // Check if outside of grid
                if (p_x < gridStart.x || p_x >= width + gridStart.x || p_y < gridStart.y || p_y >= height + gridStart.y)
                    return null;
            }
            else
            {
                // Clamp Position into the last tile, as the far edge itself would give an index one
                // past it: width 10 and tileSize 1 would give column 10.
                p_x = Mathf.Clamp(p_x, gridStart.x, width + gridStart.x - tileSize);
                p_y = Mathf.Clamp(p_y, gridStart.y, height + gridStart.y - tileSize);
            }

            // Truncation gives the cell. With a start of 0, a tile size of 2 and x = 7.9, the
            // column is 3.
            indices[0]  = (uint)((p_x - gridStart.x) / tileSize);
            indices[1]  = (uint)((p_y - gridStart.y) / tileSize);

            return indices;
        }

        // Return Null if Invalid
        return null;
    }

    public uint[] IndicesFromWorldPos(Vector2 p_pos, bool p_clampPos = true)
    {
        return IndicesFromWorldPos(p_pos.x, p_pos.y, p_clampPos);
    }

    public uint[] IndicesFromWorldPos(Vector3 p_pos, bool p_clampPos = true)
    {
        return IndicesFromWorldPos(p_pos.x, p_pos.y, p_clampPos);
    }

    // Get Indices from screen coordinates
    public uint[] IndicesFromScreenPos(float p_x, float p_y, bool p_clampPos = true)
    {
        // The screen point is converted with z 0; its x and y follow the screen only for an
        // orthographic camera.
        Vector2 worldPos    = Camera.main.ScreenToWorldPoint(new Vector3(p_x, p_y));
        
        // Ask for indices
        uint[] indices      = IndicesFromWorldPos(worldPos.x, worldPos.y, p_clampPos);

        return indices;
    }

    public uint[] IndicesFromScreenPos(Vector2 p_pos, bool p_clampPos = true)
    {
        return IndicesFromScreenPos(p_pos.x, p_pos.y, p_clampPos);
    }

    public uint[] IndicesFromScreenPos(Vector3 p_pos, bool p_clampPos = true)
    {
        return IndicesFromScreenPos(p_pos.x, p_pos.y, p_clampPos);
    }

    /// <summary>
    /// With clamping on, an outside point maps to the nearest edge cell rather than failing.
    /// </summary>
    public uint IndexFromWorldPos(float p_x, float p_y, bool p_clampPos = true)
    {
        // Check valid
        if (valid)
        {
            // Obtain indices
            uint[] indices  = IndicesFromWorldPos(p_x, p_y, p_clampPos);
            // With clamping off, a point outside the grid has no indices and gives 0.
            if (indices == null) return 0;
            
            // Apply formula for obtaining index
            return (indices[1] * (width / tileSize)) + indices[0];
        }

        // An invalid state also gives 0, so it cannot be told apart from the first cell.
        return 0;
    }

    public uint IndexFromWorldPos(Vector2 p_pos, bool p_clampPos = true)
    {
        return IndexFromWorldPos(p_pos.x, p_pos.y, p_clampPos);
    }

    public uint IndexFromWorldPos(Vector3 p_pos, bool p_clampPos = true)
    {
        return IndexFromWorldPos(p_pos.x, p_pos.y, p_clampPos);
    }

    public uint IndexFromScreenPos(float p_x, float p_y, bool p_clampPos = true)
    {
        // Check valid
        if (valid)
        {
            // Obtain indices
            uint[] indices  = IndicesFromScreenPos(p_x, p_y, p_clampPos);
            if (indices == null) return 0;

            // Example: cell (3, 2) on a grid 10 tiles wide gives 2 * 10 + 3 = 23.
            uint index      = indices[1] * (width / tileSize) + indices[0];
            
            // Apply formula for obtaining index
            return index;
        }

        return 0;
    }

    public uint IndexFromScreenPos(Vector2 p_pos, bool p_clampPos = true)
    {
        return IndexFromScreenPos(p_pos.x, p_pos.y, p_clampPos);
    }

    public uint IndexFromScreenPos(Vector3 p_pos, bool p_clampPos = true)
    {
        return IndexFromScreenPos(p_pos.x, p_pos.y, p_clampPos);
    }

    // Snap a point in the world
    public Vector2 SnapPointFromWorldPos(float p_x, float p_y, SnapRule p_rule = SnapRule.FLOOR)
    {
        // The snapped result is measured from the grid's origin; the origin is not added back.
        if (valid)
        {
            Vector3     gridStart   = SceneEntryPoint.transform.position;
            Vector2     snappedPos;

            snappedPos              = new Vector2();
            // Local coordinates are in tiles: with a start of 0, a tile size of 2 and x = 5.2,
            // localX is 2.6.
            float localX            = (p_x - gridStart.x) / tileSize;
            float localY            = (p_y - gridStart.y) / tileSize;
            
            switch (p_rule)
            {
                case SnapRule.NEAREST:
                {
                    // From 2.6 this gives 3 * 2 = 6. Mathf.RoundToInt sends .5 to the even
                    // integer, so 2.5 gives 2.
                    snappedPos.x    = Mathf.RoundToInt(localX) * tileSize;
                    snappedPos.y    = Mathf.RoundToInt(localY) * tileSize;
                    break;
                }
                case SnapRule.FLOOR:
                {
                    // The cast truncates toward zero: 2.6 gives 4, and a local value of -0.5 gives
                    // 0, not -1.
                    snappedPos.x    = (int)(localX) * tileSize;
                    snappedPos.y    = (int)(localY) * tileSize;
                    break;
                }
                case SnapRule.CEIL:
                {
                    // From 2.6 this gives 3 * 2 = 6; a value already on a line, such as 2.0, stays
                    // at 4.
                    snappedPos.x    = Mathf.CeilToInt(localX) * tileSize;
                    snappedPos.y    = Mathf.CeilToInt(localY) * tileSize;
                    break;
                }
                // snappedPos was created as (0, 0) and is returned as it is here.
                default:
                {
                    break;
                }
            }

            return snappedPos;
        }
        
        // Return Zero Vector
        return Vector2.zero;
    }

    public Vector2 SnapPointFromWorldPos(Vector2 p_pos, SnapRule p_rule = SnapRule.FLOOR)
    {
        return SnapPointFromWorldPos(p_pos.x, p_pos.y, p_rule);
    }

    public Vector2 SnapPointFromWorldPos(Vector3 p_pos, SnapRule p_rule = SnapRule.FLOOR)
    {
        return SnapPointFromWorldPos(p_pos.x, p_pos.y, p_rule);
    }

    // Snap a point from the screen
    public Vector2 SnapPointFromScreenPos(float p_x, float p_y, SnapRule p_rule = SnapRule.FLOOR)
    {
        if (valid)
        {
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(p_x, p_y));
            return SnapPointFromWorldPos(worldPos.x, worldPos.y, p_rule);
        }

        return Vector2.zero;
    }

    public Vector2 SnapPointFromScreenPos(Vector2 p_pos, SnapRule p_rule = SnapRule.FLOOR)
    {
        return SnapPointFromScreenPos(p_pos.x, p_pos.y, p_rule);
    }

    public Vector2 SnapPointFromScreenPos(Vector3 p_pos, SnapRule p_rule = SnapRule.FLOOR)
    {
        return SnapPointFromScreenPos(p_pos.x, p_pos.y, p_rule);
    }

    // Snap a point in the grid by index
    public Vector2 SnapPointFromIndex(uint p_index, SnapRule p_rule = SnapRule.FLOOR)
    {
        if (valid)
        {
            // The cell's corner is already a multiple of the tile size, so any rule returns that
            // corner in grid-local units. On a grid 10 tiles wide with a tile size of 1, index 23
            // gives (3, 2).
            Vector3 worldPos    = WorldPosFromIndex(p_index);
            return SnapPointFromWorldPos(worldPos.x, worldPos.y, p_rule);
        }

        return Vector2.zero;
    }

    public Vector2 SnapPointFromIndices(uint p_i, uint p_j, SnapRule p_rule = SnapRule.FLOOR)
    {
        if (valid)
        {
            Vector3 worldPos    = WorldPosFromIndices(p_i, p_j);
            return SnapPointFromWorldPos(worldPos.x, worldPos.y, p_rule);
        }

        return Vector2.zero;
    }

    // Get World Position from object
    public Vector3 WorldPosFromIndex(uint p_index)
    {
        if (valid)
        {
            // Reverses the row-major index: with 10 columns, index 23 gives column 3 and row 2.
            uint i = p_index % (width / tileSize);
            uint j = (uint)Mathf.FloorToInt(p_index / (width / tileSize));

            return WorldPosFromIndices(i, j);
        }

        return Vector3.zero;
    }

    public Vector3 WorldPosFromIndices(uint p_i, uint p_j)
    {
        if (valid)
        {
            Vector3 gridStart   = SceneEntryPoint.transform.position;

            // Gives the lower-left corner of the cell in world space, at the grid's depth.
            Vector3 worldPos    = new Vector3(  (p_i * tileSize) + gridStart.x,
                                                (p_j * tileSize) + gridStart.y,
                                                gridStart.z);

            return worldPos;
        }

        return Vector3.zero;
    }
    #endregion
}

/// <summary>
/// Owns the grid's line objects and a separate set of coloured squares that follow a selection.
/// Init must run before the lines can be rebuilt or resized.
/// </summary>
public class GridDisplay
{
    #region Public members
    /// <summary>
    /// Each square's CollisionDetector is added to selectionSquareOnMouseOver in the same order.
    /// ClearUselessSquare removes entries only from that second list.
    /// </summary>
    public List<GameObject> selectionSquare;
    public List<CollisionDetector> selectionSquareOnMouseOver;
    #endregion

    #region Private members
    private GameObject          sceneEntryPoint     = null;
    private List<LineRenderer>  lines;
    private float               minWidth            = 0.01f;
    private float               maxWidth            = 0.08f;
    private uint                width               = 0;
    private uint                height              = 0;
    private uint                tileSize            = 0;
    private Color               lineColor           = new Color(0.6f, 0.6f, 0.6f, 0.8f);
    private float               zPosition           = -1.0f;
    private float               minZoom             = 0.0f;
    private float               maxZoom             = 0.0f;
    private float               currentZoom         = 0.0f;
    /// <summary>
    /// Parent of the coloured squares. Init creates it at the scene root, not under
    /// sceneEntryPoint.
    /// </summary>
    private GameObject          colorObject         = null;
    private GameObject          coloredSquarePrefab = null;
    private bool                valid               = false;
    #endregion

    #region Properties
    public GameObject           SceneEntryPoint     { get { return sceneEntryPoint; } private set { sceneEntryPoint = value; } }
    public float                Zoom                { get { return currentZoom; } set { currentZoom = value; } }
    #endregion

    #region Public methods
    public void Init(   GameObject p_sceneEntryPoint, uint p_width, uint p_height, uint p_tileSize, 
                        float p_minWidth, float p_maxWidth, Color p_lineColor, float p_minZoom, 
                        float p_maxZoom, float p_currentZoom, GameObject p_coloredSquarePrefab)
    {
        lines               = new List<LineRenderer>();
        sceneEntryPoint     = p_sceneEntryPoint;
        colorObject         = new GameObject("ColorCubes");
        coloredSquarePrefab = p_coloredSquarePrefab;
        minWidth            = p_minWidth;
        maxWidth            = p_maxWidth;
        lineColor           = p_lineColor;
        width               = p_width;
        height              = p_height;
        tileSize            = p_tileSize;
        minZoom             = p_minZoom;
        maxZoom             = p_maxZoom;
        currentZoom         = p_currentZoom;
        valid               = true;

        RegenerateGrid();
    }
   
    public void Shutdown()
    {
        Clear();

        sceneEntryPoint     = null;
        colorObject         = null;
        coloredSquarePrefab = null;
        minWidth            = 0.0f;
        maxWidth            = 0.0f;
        lineColor           = Color.black;
        width               = 0;
        height              = 0;
        tileSize            = 0;
        minZoom             = 0.0f;
        maxZoom             = 0.0f;
        currentZoom         = 0.0f;
        valid               = false;
    }

    /// <summary>
    /// width and height here count squares and hide the grid-size fields of the same names. Earlier
    /// squares are destroyed and both lists replaced.
    /// </summary>
    public void StartColorCubeDisplayMode(uint width, uint height, Vector3 val_offset, bool isErasing = false)
    {
        ClearColorObject();

        selectionSquare = new List<GameObject>();
        selectionSquareOnMouseOver = new List<CollisionDetector>();

        if (LevelEditor.LevelObjectInstance != null && LevelEditor.LevelObjectInstance.selectionCollider != null)
        {
            colorObject.transform.position = LevelEditor.LevelObjectInstance.selectionCollider.transform.position;
        }
        // Builds width by height squares, each one tile in size and centred in its cell.
        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < height; ++j)
            {
                GameObject square = GameObject.Instantiate(coloredSquarePrefab);
                square.transform.SetParent(colorObject.transform, false);
                // Example: with a tile size of 1, square (2, 0) sits at local (2.5, 0.5), plus the
                // offset.
                square.transform.localPosition = new Vector3(i * tileSize + tileSize / 2f, j * tileSize + tileSize / 2f, 0) + val_offset;
                square.layer = 2; // Ignore Raycast
                BoxCollider2D collider = square.AddComponent<BoxCollider2D>();
                collider.isTrigger = true;
                square.AddComponent<CollisionDetector>();
                // The CollisionDetector is fetched again after adding; each square holds one, and
                // it is set up before being listed.
                square.GetComponent<CollisionDetector>().isErasing = isErasing;

                square.GetComponent<CollisionDetector>().setStartColor(isErasing);

                selectionSquare.Add(square);

                selectionSquareOnMouseOver.Add(square.GetComponent<CollisionDetector>());
            }
        }
    }

    /// <summary>
    /// Destroys every square whose centre lies outside the collider's four corners, as worked out
    /// by GetColliderPoints.
    /// </summary>
    public void ClearUselessSquare(BoxCollider2D collider)
    {
        Vector3 squarePos;
        List<GameObject> squareToDestroy = new List<GameObject>();

        List<Vector2> colliderPoints = new List<Vector2>();

        GetColliderPoints(collider, colliderPoints);

        for (int i = 0; i < selectionSquare.Count; ++i)
        {
            squarePos = selectionSquare[i].transform.position;
            // The polygon test uses the square's world position, so colorObject must already be
            // placed.
            if (!LevelGround.IsPointInPolygon(squarePos, colliderPoints))
            {
                // The removed squares no longer take part in ColorCubeColliding or
                // SetColorCubeState.
                selectionSquareOnMouseOver.Remove(selectionSquare[i].GetComponent<CollisionDetector>());
                squareToDestroy.Add(selectionSquare[i]);
            }
        }

        for (int i = 0; i < squareToDestroy.Count; ++i)
        {
            GameObject.Destroy(squareToDestroy[i]);
        }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||. An angle of 45 is true on its own, since 45 % 90 &gt; 1.
    /// At 90 degrees with a width of 3 and a height of 2, the even height and the 90 to 135 range
    /// make it true. At 0 degrees it is false. A negative angle keeps its sign under %, so -45 does
    /// not pass the first test.
    /// </summary>
    public static bool IsColliderVerticalAndOdd(float angle, float width, float height)
    {
        return angle % 90.0f > 1 || (height % 2 == 0 || width % 2 == 0) && (angle >= 90f && angle < 135f || angle >= 270f && angle < 315f);
    }

    private void GetColliderPoints(BoxCollider2D collider, List<Vector2> points)
    {
        Matrix4x4 localToWorldMatrix = collider.transform.localToWorldMatrix;
        Quaternion rotation = collider.transform.rotation;
        // When the test passes, each side of the rectangle is pushed out by 0.7 local units.
        float offset = IsColliderVerticalAndOdd(collider.transform.parent.localEulerAngles.z, collider.bounds.max.x - collider.bounds.min.x, collider.bounds.max.y - collider.bounds.min.y) ? .7f : 0;
        // The matrix was taken before the reset, so the corners still turn with the real rotation.
        // Only the extents are read unrotated, and the rotation is restored afterwards.
        collider.transform.rotation = Quaternion.identity;
        Vector3 extents = collider.bounds.extents;

        // Corners are added as top-left, top-right, bottom-right and bottom-left. This gives
        // IsPointInPolygon a closed loop in order.
        points.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(-extents.x - offset, extents.y + offset, 0)));
        points.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3( extents.x + offset, extents.y + offset, 0)));
        points.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3( extents.x + offset,-extents.y - offset, 0)));
        points.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(-extents.x - offset,-extents.y - offset, 0)));

        collider.transform.rotation = rotation;
    }

    /// <summary>
    /// Layers 1 and 4 always give false. For other layers the method returns true on the first
    /// detector whose collider type at that layer matches.
    /// </summary>
    public bool ColorCubeColliding(_ColliderType val_colliderType, int val_layer)
    {
        if (val_layer == 1 || val_layer == 4)
            return false;

        for (int i = 0, size = selectionSquareOnMouseOver.Count; i < size; ++i)
        {
            if (selectionSquareOnMouseOver[i].ColliderType != null && selectionSquareOnMouseOver[i].ColliderType[val_layer] == val_colliderType)
            {
                return true;
            }
        }

        return false;
    }

    public void EndColorCubeDisplayMode()
    {
        ClearColorObject();
    }

    /// <summary>
    /// Applies to the squares still in the mouse-over list, so squares dropped by
    /// ClearUselessSquare are not affected.
    /// </summary>
    public void SetColorCubeState(bool isHiding)
    {
        for (int i = 0, size = selectionSquareOnMouseOver.Count; i < size; ++i)
        {
            selectionSquareOnMouseOver[i].SetCubeState(isHiding);
        }
    }

    public void SetColoredSquarePos(Vector3 worldPos, bool hasObject = false)
    {
        // When the edited object has come back from outside the grid, the squares are rebuilt once
        // and the flag is cleared.
        if (LevelEditor.LevelObjectInstance != null && LevelEditor.LevelObjectInstance.wasOutsideGrid)
        {
            LevelEditor.LevelObjectInstance.wasOutsideGrid = false;
            EndColorCubeDisplayMode();
            LevelEditor.DisplayColorTiles();
        }

        // With hasObject true the squares follow the selection collider, which
        // LevelEditor.LevelObjectInstance must then provide. Otherwise they go to the given point
        // at z 0.
        if (hasObject)
        {
            colorObject.transform.position = LevelEditor.LevelObjectInstance.selectionCollider.transform.position;
        }
        else
        {
            colorObject.transform.position = new Vector3(worldPos.x, worldPos.y, 0);
        }
    }

    /// <summary>
    /// Rebuilds every line from nothing. A grid of width 10 and tile size 2 gives 6 vertical lines,
    /// at x = 0, 2, 4, 6, 8 and 10.
    /// </summary>
    public void RegenerateGrid()
    {
        // Check VALID
        if (valid)
        {       
            Clear();

            #region Vertical Lines
            uint verticalCount  = width / tileSize;
            // Uses <= so there is one more line than there are tiles, which closes the far edge.
            for (uint i = 0; i <= verticalCount; ++i)
            {
                // Calculate Line Position on X-axis
                float xPos = i * tileSize;
                
                // Add line
                AddLine(new Vector3(xPos, 0, zPosition), new Vector3(xPos, height, zPosition));
            }
            #endregion

            #region Horizontal Lines
            uint horizontalCount = height / tileSize;
            for (uint i = 0; i <= horizontalCount; ++i)
            {
                // Calculate Line Position in Y-axis
                float yPos = i * tileSize;

                // Add line
                AddLine(new Vector3(0, yPos, zPosition), new Vector3(width, yPos, zPosition));
            }
            #endregion
        }
        else
        {
            Debug.LogError("Trying to regenerate the grid before initializing. Try calling Init(uint, uint, uint, float, float) before.");
        }
    }
    
    /// <summary>
    /// The width grows with the square of the zoom fraction: width = minWidth + (maxWidth -
    /// minWidth) * t².
    /// </summary>
    public void RefreshLinesWidth(float zoom, float minZoom, float maxZoom)
    {
        if (valid)
        {
            // minZoom equal to maxZoom divides by zero here.
            float lerp = (zoom - minZoom) / (maxZoom - minZoom);
            // With widths of 0.01 and 0.08 and t = 0.5, the width is 0.01 + 0.07 * 0.25 = 0.0275.
            // Mathf.Lerp clamps its t, so a t² above 1 gives maxWidth.
            float ratedWidth = (Mathf.Lerp(0.0f, maxWidth - minWidth, lerp * lerp) + minWidth);

            foreach (LineRenderer line in lines)
            {
                line.startWidth = ratedWidth;
                line.endWidth   = ratedWidth;
            }
        }
        else
        {
            Debug.LogError("Trying to refresh the lines' width before initializing. Try calling init(uint, uint, uint, float, float) before.");
        }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Lines are named in the order they are made, from the list count. Each starts at maxWidth
    /// until RefreshLinesWidth runs.
    /// </summary>
    private void AddLine(Vector3 startPos, Vector3 endPos)
    {   
        GameObject      gameObject      = new GameObject("Line" + lines.Count);
        LineRenderer    lineRenderer    = gameObject.AddComponent<LineRenderer>();

        lineRenderer.material           = GridManager.Instance.spriteDefaultSnap;

        lineRenderer.material.color     = lineColor;
        lineRenderer.startWidth         = maxWidth;
        lineRenderer.endWidth           = maxWidth;
        lineRenderer.SetPosition(0, startPos);
        lineRenderer.SetPosition(1, endPos);
        lineRenderer.startColor         = Color.white;
        lineRenderer.endColor           = Color.white;

        // worldPositionStays is true, so the line keeps its world placement when it goes under the
        // display root.
        gameObject.transform.SetParent(sceneEntryPoint.transform, true);

        lines.Add(lineRenderer);
    }
    
    /// <summary>
    /// Needs the lines list from Init; Shutdown calls this too.
    /// </summary>
    private void Clear()
    {
        foreach (LineRenderer line in lines)
        {
            GameObject.Destroy(line.gameObject);
        }

        lines.Clear();
    }

    /// <summary>
    /// Removes the squares but leaves colorObject itself. The lists are replaced on the next
    /// StartColorCubeDisplayMode.
    /// </summary>
    private void ClearColorObject()
    {
        if (colorObject == null)
            return;

        // Destroy is deferred to the end of the frame, so the children can be removed while the
        // loop walks them.
        foreach (Transform child in colorObject.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
    }
    #endregion
}
