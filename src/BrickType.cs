/// Level element categories. The numbers are the server's element type codes; the names are
/// the "Build/Prefab/<type>/" folders.
public enum BrickType
{
	TILE = 0,
	BONUS = 1,
	LOGIC = 2,
	OBJECT = 3,
	IA = 4,
	DECO = 5,
	LESSON = 6,
	CHECKPOINT = 7,
	PIPE = 8,
	TELEPORTER = 9,
	CUSTOM = 10
}

/// Element rarity; the server sends it 1-based.
public enum BrickQuality
{
	COMMON = 0,
	RARE = 1,
	EPIC = 2,
	LEGENDARY = 3
}

/// Level worlds; the names are the "Ferr2D/<universe>/" folders. The server sends enum + 1.
public enum Universe
{
	forest = 0,
	castle = 1,
	corgi = 2
}
