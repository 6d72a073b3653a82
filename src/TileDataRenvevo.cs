using UnityEngine;

/// What a Tile is built from (Tile.SetData): its look, collider shape, rotation and physics.
public class TileDataRenvevo
{
	public Sprite Sprite;
	public CollisionType Collision;
	public float Rotation;
	public PhysicsMaterial2D PhysicsMaterial;
	public bool IsTrigger;
	public bool isLadder;
}
