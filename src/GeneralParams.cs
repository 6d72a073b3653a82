/// <summary>
/// Which sides of the level GeneralLayerManager walls in.
/// </summary>
[System.Serializable]
public class GeneralParams
{
	public bool limitBottom;
	public bool limitTop;
	public bool limitRight;
	public bool limitLeft;
}
