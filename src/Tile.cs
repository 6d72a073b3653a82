/*
 * Gives a level tile a unit-square edge collider whose outline follows its CollisionType, and sets
 * its layer, physics material, trigger and ladder behaviour. Awake adds the EdgeCollider2D,
 * SetData copies rotation, collision and ladder flag from a TileDataRenvevo, and Start builds the
 * outline and adds a Ladder when flagged. SetData has to run before Start for its collision type
 * and ladder flag to take effect there.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class Tile : MonoBehaviour
{
    private int index;

    public int Index
    {
        get
        {
            return index;
        }

        private set
        {
            index = value;
        }
    }

    private bool hasCollider;

    public bool HasCollider
    {
        get
        {
            return hasCollider;
        }

        private set
        {
            hasCollider = value;
        }
    }

    private bool isLadder;

    public bool IsLadder
    {
        get
        {
            return isLadder;
        }

        private set
        {
            isLadder = value;
        }
    }
    /// <summary>
    /// Public so it can be set in the inspector; Start reads it to pick the outline.
    /// </summary>
    public CollisionType collision;

    public CollisionType Collision
    {
        get
        {
            return collision;
        }

        private set
        {
            collision = value;
        }
    }

    private EdgeCollider2D edgeCollider2D;

    /// <summary>
    /// Added in Awake so ColliderSwitch has a collider to write to from Start on.
    /// </summary>
    void Awake()
    {
         edgeCollider2D = gameObject.AddComponent<EdgeCollider2D>();
    }

    public void Start()
    {
        ColliderSwitch(collision);
        // Start makes the first Collider2D on this object a trigger with the TileCollider material
        // from Resources, replacing what SetData may have set.
        Collider2D col = GetComponent<Collider2D>();
        col.isTrigger = true;
        col.sharedMaterial = (PhysicsMaterial2D)Resources.Load("TileCollider");

        if (isLadder)
        {
            gameObject.AddComponent<Ladder>();
            gameObject.GetComponent<Collider2D>().isTrigger = true;
            gameObject.layer = LayerMask.NameToLayer("Ladders");
        }
    }

    /// <summary>
    /// Points lie on a square of side 1 centred on the local origin; Box is a closed loop of four
    /// corners, each slope a triangle of three corners closed back to its start. Other values leave
    /// the points unchanged.
    /// </summary>
    public void ColliderSwitch(CollisionType val_collisionType)
    {
        collision = val_collisionType;
        switch (collision)
        {
            case CollisionType.Box:
                {
                    System.Collections.Generic.List<Vector2> listPos = new System.Collections.Generic.List<Vector2>();
                    listPos.Add(new Vector2(-.5f, -.5f));
                    listPos.Add(new Vector2(-.5f,  .5f));
                    listPos.Add(new Vector2( .5f,  .5f));
                    listPos.Add(new Vector2( .5f, -.5f));
                    listPos.Add(new Vector2(-.5f, -.5f));

                    edgeCollider2D.points = listPos.ToArray();
                }
                break;
            // Triangle with the bottom and right sides and a diagonal from bottom-left to
            // top-right.
            case CollisionType.SlopeRightDown:
                {
                    System.Collections.Generic.List<Vector2> listPos = new System.Collections.Generic.List<Vector2>();
                    listPos.Add(new Vector2( .5f, -.5f));
                    listPos.Add(new Vector2(-.5f, -.5f));
                    listPos.Add(new Vector2( .5f,  .5f));
                    listPos.Add(new Vector2( .5f, -.5f));

                    edgeCollider2D.points = listPos.ToArray();
                }
                break;
            case CollisionType.SlopeLeftDown:
                {
                    System.Collections.Generic.List<Vector2> listPos = new System.Collections.Generic.List<Vector2>();
                    listPos.Add(new Vector2( .5f, -.5f));
                    listPos.Add(new Vector2(-.5f, -.5f));
                    listPos.Add(new Vector2(-.5f,  .5f));
                    listPos.Add(new Vector2( .5f, -.5f));

                    edgeCollider2D.points = listPos.ToArray();
                }
                break;
            case CollisionType.SlopeRightUp:
                {
                    System.Collections.Generic.List<Vector2> listPos = new System.Collections.Generic.List<Vector2>();
                    listPos.Add(new Vector2( .5f, -.5f));
                    listPos.Add(new Vector2(-.5f,  .5f));
                    listPos.Add(new Vector2( .5f,  .5f));
                    listPos.Add(new Vector2( .5f, -.5f));

                    edgeCollider2D.points = listPos.ToArray();
                }
                break;
            case CollisionType.SlopeLeftUp:
                {
                    System.Collections.Generic.List<Vector2> listPos = new System.Collections.Generic.List<Vector2>();
                    listPos.Add(new Vector2(-.5f, -.5f));
                    listPos.Add(new Vector2(-.5f,  .5f));
                    listPos.Add(new Vector2( .5f,  .5f));
                    listPos.Add(new Vector2(-.5f, -.5f));

                    edgeCollider2D.points = listPos.ToArray();
                }
                break;
        }
    }

    /// <summary>
    /// Rotate adds tileData.Rotation degrees about world Z to the current rotation; the layer goes
    /// on this object while material and trigger go on go's first Collider2D, and ladders always
    /// become triggers.
    /// </summary>
    public void SetData(GameObject go, TileDataRenvevo tileData)
    {
        go.transform.Rotate(0f, 0f, tileData.Rotation, Space.World);
        collision = tileData.Collision;

        gameObject.layer = LayerMask.NameToLayer("Platforms");

        Collider2D collider = (Collider2D)go.GetComponent(typeof(Collider2D));
        collider.sharedMaterial = tileData.PhysicsMaterial;
        collider.isTrigger = tileData.IsTrigger;

        if (tileData.isLadder)
        {
            collider.isTrigger = true;
        }

        isLadder = tileData.isLadder;
    }

}
