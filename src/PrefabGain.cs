/*
 * Shows one won reward line: the amount, a sprite and a translated name, both texts tinted with
 * the rarity color, with particles hidden at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefabGain : MonoBehaviour 
{
	public Text NbGainText;
	public Image asset;
	public Text objectName;
	public GameObject particles;

	void Start ()
	{
		particles.SetActive(false);
	}

	public void setElement (Sprite pAsset, int pGain, string pObjectName, Color rarityColor)
	{
		// The gain is shown as its plain integer text, e.g. 550.
		NbGainText.text = pGain.ToString();
		asset.sprite = pAsset;
		objectName.text = I2.Loc.LocalizationManager.GetTermTranslation(pObjectName);
		NbGainText.color = rarityColor;
		objectName.color = rarityColor;
	}

	void Update ()
	{
	}
}
