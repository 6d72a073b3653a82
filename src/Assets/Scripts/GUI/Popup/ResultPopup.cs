namespace Assets.Scripts.GUI.Popup
{
	/// What a closed popup hands to its data.onResult: the typed text, the choice, how long it was open.
	public class ResultPopup
	{
		public string str;
		public bool hasAccepted;
		public bool isData;
		public float timeWatch;
	}
}
