using System.Collections.Generic;

namespace Renvevo.Shop
{
	/// A chest on sale: its price, the currency and xp ranges it gives and the elements it holds.
	public class ChestReference
	{
		public int idInfoChest;
		public string keyName;
		public int softCurrency;
		public int variationSoftCurrency;
		public int hardCurrency;
		public int variationHardCurrency;
		public float percentageHardCurrency;
		public int xp;
		public int variationXP;
		public bool isSalable;
		public int costSoftCurrency;
		public int costHardCurrency;
		public List<Element> elements = new List<Element>();

		public class Element
		{
			public int idInfoChestElement;
			public int api_InfoChest_idInfoChest;
			public int api_infoElement_idInfoElement;
			public string quality;
			public int quantity;
		}
	}
}
