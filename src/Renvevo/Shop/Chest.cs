/*
 * Holds a chest's owner, name, currency and xp amounts, customizations and element list; each
 * element links a chest id to an info element with a quantity.
 */
using System;
using System.Collections.Generic;

namespace Renvevo.Shop
{
	public class Chest
	{
		public int ID;
		public string IDUser;
		public string keyName;
		public int softCurrency;
		public int hardCurrency;
		public int xp;
		public DateTime createDate;
		public List<CustomizationObject> customizationObjects;
		public List<Chest.Element> elements;

		public class Element
		{
			public int idChestElement;
			public int api_Chest_idChest;
			public int api_infoElement_idInfoElement;
			public int quantity;
		}
	}
}
