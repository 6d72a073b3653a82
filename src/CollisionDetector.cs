/*
 * Each frame, checks whether this marker's grid cell overlaps a collider on the physics layer of
 * the level object being placed, stores the result for that layer in colliderType, and tints the
 * sprite. Off the grid, or on an overlap, the tint is full. Otherwise a full tint goes back to the
 * erase or empty tint.
 */
using Renvevo.Level;
using UnityEngine;

public class CollisionDetector : MonoBehaviour
{
    static Color empty = new Color32(43, 90, 182, 70);
    static Color erase = new Color32(255, 152, 41, 70);
    static Color full = new Color32(182, 43, 43, 200);
    static Color hide = new Color32(0, 0, 0, 0);

    private _ColliderType[] colliderType;
    public _ColliderType[] ColliderType
    {
        get { return colliderType; }
    }
    private Vector2 colliderSize;
    private SpriteRenderer spriteRenderer;

    public bool isErasing = false;
    public bool isHiding = false;

    void Awake()
    {
        // Shrinking the box to 95% keeps colliders that only touch this cell's edges from counting
        // as an overlap.
        colliderSize = this.GetComponent<BoxCollider2D>().size * 0.95f;
        spriteRenderer = this.GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        // Update indexes this array by the placed object's layer l, so every l must be below the
        // number of object instances.
        colliderType = new _ColliderType[Settings.levelData.objectInstance.Length];
    }

    public void setStartColor(bool erasing)
    {
        if (erasing)
            spriteRenderer.color = erase;
        else
            spriteRenderer.color = empty;
    }

    public void SetCubeState(bool isHiding)
    {
        this.isHiding = isHiding;
        this.spriteRenderer.color = isHiding ? hide : empty;
    }

    void Update()
    {
        if (LevelEditor.LevelObjectInstance == null)
        {
            return;
        }
        // While hidden, colliderType keeps its last values and the tint stays transparent.
        if (isHiding)
        {
            return;
        }
        int layer = LevelEditor.LevelObjectInstance.l;
        GridTile gridScript = GridManager.Instance.GridTileFromWorldPos(transform.position);

        if (gridScript == null)
        {
            colliderType[layer] = _ColliderType.other;
            this.spriteRenderer.color = full;
            return;
        }

        // For layer 2 the mask is the layer named "Plan2".
        Collider2D collider = Physics2D.OverlapBox(transform.position, colliderSize, 0, LayerMask.GetMask("Plan" + layer));
        // DECO objects never count as blocked, whatever they overlap.
        if (collider != null && LevelEditor.LevelObjectInstance.levelObject.type != BrickType.DECO)
        {
            if (collider.tag == "Tile")
            {
                colliderType[layer] = _ColliderType.tile;
            }
            else
            {
                colliderType[layer] = _ColliderType.other;
            }
            this.spriteRenderer.color = full;
        }
        else
        {
            colliderType[layer] = _ColliderType.none;
            // Only a full tint is reset, so a tint set by setStartColor or SetCubeState is kept on
            // free cells.
            if (spriteRenderer.color == full)
            {
                if (isErasing)
                    spriteRenderer.color = erase;
                else
                    spriteRenderer.color = empty;
            }
        }
    }
}
