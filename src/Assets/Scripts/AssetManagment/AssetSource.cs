namespace Assets.Scripts.AssetManagment
{
	/// Where a cached asset was loaded from.
	public enum AssetSource
	{
		RESOURCES,
		BUNDLE
	}
}
