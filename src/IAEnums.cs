/// Emoticons an IA can show; the lower-case name is the sprite under "Emoticons/".
public enum IAEmoticon
{
	Smile,
	Angry,
	Cry,
	Think,
	Scared
}

/// Sorting layers an IA can be drawn on; the name is the sorting layer's.
public enum IALayer
{
	BackgroundDeco,
	Platforms,
	IA,
	Foreground
}
