/*
 * Shows one won customization item: its sprite and translated name tinted by rarity, with
 * particles hidden at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefabCustomizationGain : MonoBehaviour 
{
	public Image asset;
	public Text objectName;
	public GameObject particles;

	void Start ()
	{
		particles.SetActive(false);
	}

	public void Initialize (Sprite pAsset, string pObjectName, Color rarityColor)
	{
		asset.sprite = pAsset;
		// pObjectName is a localization term key, not display text.
		objectName.text = I2.Loc.LocalizationManager.GetTermTranslation(pObjectName);
		objectName.color = rarityColor;
	}
}
