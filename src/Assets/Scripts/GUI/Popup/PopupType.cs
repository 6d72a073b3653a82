namespace Assets.Scripts.GUI.Popup
{
	/// The popup kinds; PopupTypes maps each to its prefab.
	public enum PopupType
	{
		INFO,
		ERROR,
		CHOICE,
		INPUT
	}

	/// How a popup opens (PopupManager maps each to an animator).
	public enum PopinAnimType
	{
		CLASSIC,
		FROM_BOTTOM,
		SCALE
	}
}
