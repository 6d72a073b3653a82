/*
 * Fills one inventory entry with an item's icon, translated name, an "x" count and a name color
 * picked by quality. Clicking the entry opens the shared item detail popup for that item.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Renvevo.Level;

public class ItemCollection : MonoBehaviour
{
	public Color colorCommon;
	public Color colorRare;
	public Color colorEpic;

	public Text nbItemText;
	public Text itemName;
	public Image itemIcon;

	LevelObject obj;

	public void Init(LevelObject obj, int nbItem)
	{
        this.obj = obj;

		itemIcon.sprite = obj.thumbnail;
		itemName.text = LocalizationManager.GetTermTranslation(obj.readableName);
        nbItemText.text = "x" + nbItem.ToString();

        // Qualities without a case leave the name color unchanged.
        switch (obj.quality)
		{
			case BrickQuality.COMMON:
				itemName.color = colorCommon;
				break;
			case BrickQuality.RARE:
				itemName.color = colorRare;
				break;
			case BrickQuality.EPIC:
				itemName.color = colorEpic;
				break;
		}
    }

	public void OnClickItemPrefab()
	{
		GenericPopup popup = PopupManager.instance.popupItemDetail.GetComponent<GenericPopup>();
		PopupManager.instance.popupItemDetail.SetActive(true);
		// The popup receives the already formatted count text and the name color, so it matches
		// this entry.
		PopupManager.instance.popupItemDetail.GetComponent<ItemDetailPopup>().Init(obj, nbItemText.text, itemName.color);
		PopupManager.instance.OpenPersonalPopin(popup, false);
	}
}
