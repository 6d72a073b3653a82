/*
 * Keeps a character or AI object inside the level bounds, with a separate rule for each side.
 * Start reads the half extents of the BoxCollider2D at world scale and, when MainManager exists,
 * the level bounds. Update compares the collider's edges with each enabled side and calls
 * ApplyBoundsBehavior, which may kill the player or destroy the AI object before moving it.
 */
using UnityEngine;
using Renvevo;
using Renvevo.Level;
using MoreMountains.CorgiEngine;

public class PlayerBounds : MonoBehaviour 
{
	
	public enum BoundsBehavior
	{
		Nothing,
		Constrain,
		Kill
	}

	public BoundsBehavior Above;
	public BoundsBehavior Below = BoundsBehavior.Kill;
	public BoundsBehavior Left;
	public BoundsBehavior Right;

	private Bounds bounds;

	private CharacterBehavior player;
	private IABehaviour iABehaviour;

    protected BoxCollider2D boxCollider;
    private Vector2 colliderSize;
    public float ScreenTopKillMargin = 10;
	
	// Use this for initialization
	void Start () 
	{        
		player = this.GetComponent<CharacterBehavior>();
		iABehaviour = GetComponent<IABehaviour>();
        boxCollider = this.GetComponent<BoxCollider2D>();
		if(boxCollider == null)
		{
			boxCollider = this.GetComponentInChildren<BoxCollider2D>();
		}
        if (MainManager.instance != null)
        {
            bounds = LevelManager.Bounds;
        }

        colliderSize = new Vector2(boxCollider.size.x * Mathf.Abs(boxCollider.transform.lossyScale.x),
            boxCollider.size.y * Mathf.Abs(boxCollider.transform.lossyScale.y));
        // Halving gives half extents measured from the transform position; for example, a 1x2
        // collider at scale 2 gives (1, 2).
        colliderSize /= 2;
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (LevelManager.State == LevelManager.LevelState.Edit || (player != null && player.BehaviorState.IsDead) || (iABehaviour != null && iABehaviour.IsDead))
			return;

        // A zero-size Bounds means no level bounds were read, so every check is skipped.
        if (bounds.size != Vector3.zero)
        {
            if (Above != BoundsBehavior.Nothing)
            {
                // The top edge has ScreenTopKillMargin of slack above bounds.max.y, yet when this
                // check fires the object is placed with its top edge exactly at bounds.max.y.
                if (transform.position.y + colliderSize.y > bounds.max.y + ScreenTopKillMargin)
                {
                    ApplyBoundsBehavior(Above, new Vector2(transform.position.x, bounds.max.y - colliderSize.y));
                }
            }

            if (Below != BoundsBehavior.Nothing)
            {
                // This check ignores bounds and fires once the bottom edge is more than one
                // collider height below y = 0; with a half height of 1, that is when position.y
                // drops below -1.
                if (transform.position.y - colliderSize.y  < -(colliderSize.y * 2))
                {
                    ApplyBoundsBehavior(Below, new Vector2(transform.position.x, -colliderSize.y));
                }
            }

            if (Right != BoundsBehavior.Nothing)
            {
                if (transform.position.x + colliderSize.x > bounds.max.x)
                {
                    ApplyBoundsBehavior(Right, new Vector2(bounds.max.x - colliderSize.x, transform.position.y));
                }
            }

            if (Left != BoundsBehavior.Nothing)
            {
                if (transform.position.x - colliderSize.x < bounds.min.x)
                {
                    ApplyBoundsBehavior(Left, new Vector2(bounds.min.x + colliderSize.x, transform.position.y));
                }
            }
        }
	}
	
	protected virtual void ApplyBoundsBehavior(BoundsBehavior behavior, Vector2 constrainedPosition)
	{
		switch (behavior) 
		{
			case BoundsBehavior.Kill:
				if(player != null)
				{
					StartCoroutine(PlayerManager.Instance.KillPlayer());
				}
				else if(iABehaviour != null)
				{
					iABehaviour.DestroyObject();
				}
				break;
		}
		
		// This runs for Kill as well as Constrain, so a killed or destroyed object is also moved.
		this.transform.position = constrainedPosition;
	}
}
