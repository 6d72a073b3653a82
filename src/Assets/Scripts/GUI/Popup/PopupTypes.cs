/*
 * Maps each PopupType value to the name of the prefab used for that popup. The four name strings
 * are private, so other code reaches them only through the dictionary.
 */
using System.Collections.Generic;

namespace Assets.Scripts.GUI.Popup
{
	internal abstract class PopupTypes
	{
		private static string INFO = "popinInfo";

		private static string ERROR = "popinError";

		private static string INPUT = "popinInput";

		private static string CHOICE = "popinChoice";

		/// <summary>
		/// Holds exactly four entries; looking up a PopupType that is not one of these keys with
		/// the indexer throws KeyNotFoundException.
		/// </summary>
		public static Dictionary<PopupType, string> enumToPrefabName = new Dictionary<PopupType, string>
		{
			{
				PopupType.INFO,
				PopupTypes.INFO
			},
			{
				PopupType.ERROR,
				PopupTypes.ERROR
			},
			{
				PopupType.CHOICE,
				PopupTypes.CHOICE
			},
			{
				PopupType.INPUT,
				PopupTypes.INPUT
			}
		};
	}
}
