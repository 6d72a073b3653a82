/*
 * Fills the shared item detail popup from a LevelObject. Quality sets the background sprite and
 * label, and type sets the category icon and label. The translated name, description, count and
 * thumbnail are filled last.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Renvevo.Level;
using MaterialUI;

public class ItemDetailPopup : MonoBehaviour
{
    public Image popupContainer;

    public Image itemImage;
    public Image iconcategory;

    public Text qualityText;
    public Text nameText;
    public Text descText;
    public Text categoryText;
    public Text countText;

    public Sprite commonQualitySprite;
    public Sprite rareQualitySprite;
    public Sprite epicQualitySprite;

    public Sprite iaSprite;
    public Sprite itemSprite;
    public Sprite groundSprite;
    public Sprite decoSprite;
    
    public void Init(LevelObject obj, string count, Color color)
    {
        // Zero offsets make the rect fill its anchors.
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;

        // The popup object is reused, so a quality or type without a case keeps the sprite and
        // text from the previous item.
        switch (obj.quality)
        {
            case BrickQuality.COMMON:
                popupContainer.sprite = commonQualitySprite;
                qualityText.text = LocalizationManager.GetTermTranslation("Common");

                break;
            case BrickQuality.RARE:
                popupContainer.sprite = rareQualitySprite;
                qualityText.text = "Rare";
                break;
            case BrickQuality.EPIC:
                popupContainer.sprite = epicQualitySprite;
                qualityText.text = LocalizationManager.GetTermTranslation("Epic");
                break;
        }

        switch (obj.type)
        {
            case BrickType.IA:
                iconcategory.sprite = iaSprite;
                categoryText.text = LocalizationManager.GetTermTranslation("Characters");
                break;
            case BrickType.OBJECT:
                iconcategory.sprite = itemSprite;
                categoryText.text = LocalizationManager.GetTermTranslation("Objects");
                break;
            case BrickType.DECO:
                iconcategory.sprite = decoSprite;
                categoryText.text = LocalizationManager.GetTermTranslation("Environment");
                break;
        }

		// The description key is the name key plus "_desc"; readableName "Lamp" looks up
		// "Lamp_desc".
		descText.text = LocalizationManager.GetTermTranslation(obj.readableName + "_desc");
		// The color comes from the calling entry, not from obj.quality.
		nameText.color = color;
		nameText.text =  LocalizationManager.GetTermTranslation(obj.readableName);
		// count is shown as given, for example "x3" from ItemCollection.
		countText.text = count;

		itemImage.sprite = obj.thumbnail;
	}
}
