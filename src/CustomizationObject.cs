/*
 * Describes one customization item whose thumbnail, prefab and localization key are all derived
 * from its slash-separated name.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class CustomizationObject
{
	public static class Type { public const int Fur = 1, Hat = 2, Clothes = 3, Stick = 4, None = -1; }
	public int id = -1;
	public string name;
	public int type;
	public int quality;
	public int cost;
    private static Dictionary<string, string> pathNameDictionary;

    public Sprite thumbnail
	{
		get
		{
			// The sprite name inside the atlas is the item name with its slashes removed.
			return Assets.AssetManagment.RessourcesBank.GetAsset<Sprite>("prefab/perso/skinparts/thumbnails/thumbnails_custo_atlas:"+name.Replace("/",string.Empty));
		}
	}

	public GameObject prefab
	{
		get
		{
			return Assets.AssetManagment.RessourcesBank.GetAsset<GameObject>("prefab/perso/skinparts/"+name);
		}
	}

	public string localizationKey
	{
		get
		{
			// Built once on first use and then shared by every item.
			if (pathNameDictionary == null)
			{
				pathNameDictionary = new Dictionary<string, string>()
				{
					{ "clerc", "Cleric" },
					{ "steampunk", "Aviator" },
					{ "chevalier", "Knight" },
					{ "houdini", "Magic" },
					{ "mercenaire", "Mercenary" },
					{ "rodeur", "Ranger" },
					{ "mage_des_sables", "MageOfSands" },
					{ "noel", "Christmas" },
					{ "pirate", "Pirate" },
					{ "sorcier", "Sorcerer" },
					{ "vagabond", "Drifter" },
					{ "default", "SmallAdventurer" },
					{ "fur", "Fur" },
					{ "hat", "Hat" },
					{ "clothes", "Outfit" },
					{ "stick", "Stick" }
				};
			}
			string output = "Custo_";
			// Worked case: "clothes/pirate_2" splits into "clothes" and "pirate", giving
			// "Custo_Outfit_Pirate". A name without a slash makes pathElements[1] throw. An
			// unknown segment leaves its part empty, e.g. "Custo_Outfit_".
			string[] pathElements = name.Split('/');
			string[] pathNames = pathElements[1].Split('_');
			string categoryName;
            pathNameDictionary.TryGetValue(pathElements[0], out categoryName);
            string itemName;
            pathNameDictionary.TryGetValue(pathNames[0], out itemName);
			output += categoryName+"_"+itemName;
			return output;
		}
	}
}
