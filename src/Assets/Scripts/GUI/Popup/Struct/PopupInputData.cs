/*
 * Extends the generic popup settings with the text an input popup starts with.
 */
using System;

namespace Assets.Scripts.GUI.Popup.Struct
{
	[Serializable]
	public class PopupInputData : GenericPopupData
	{
		public string defaultInputTxt = "...";
	}
}
