/// What a grid cell of a layer is filled with (CollisionDetector).
public enum _ColliderType
{
	none,
	tile,
	other
}

/// The collider shape of a tile.
public enum CollisionType
{
	Box,
	SlopeLeftDown,
	SlopeLeftUp,
	SlopeRightDown,
	SlopeRightUp
}
