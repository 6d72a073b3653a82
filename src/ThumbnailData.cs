/*
 * Fills a thumbnail from a LevelObject and switches it between its normal look and an enlarged
 * selected look. Init must run first, because it records the sizes that HideFeedback restores.
 * Pointer enter and exit are passed on to a ButtonsManager on the same object when one is present.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThumbnailData : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler {

	public RectTransform rectTransform;
	public Button button;
	public Image img;
	public GameObject blocked;
	public Text unlockText;
	public Image border;
	public Image nbBubble;
	public Text nbText;
    public int id;
	public Image feedbackSelect;
	public Color[] colors;
	Vector2 originalSize, originalSizeBorder, originalSizeImg;
	public void Init(Renvevo.Level.LevelObject val_levelObject)
	{
		// Rarity starts at 1 but the colour arrays start at 0, so rarity 1 uses index 0; a rarity
		// of 0 would give -1 and throw.
		int rarity = val_levelObject.getRarity()-1;
		var layoutElement = this.gameObject.GetComponent<LayoutElement>();
		id = val_levelObject.idBrickParent;
		img.sprite = val_levelObject.thumbnail;
		blocked.SetActive(!val_levelObject.isUnlocked);
		unlockText.text = val_levelObject.unlockLevel.ToString();
		border.color = GuiEditManager.Instance.rarityColor[rarity];
		nbBubble.color = GuiEditManager.Instance.rarityColor[rarity];
		feedbackSelect.color = colors[rarity];
		feedbackSelect.gameObject.SetActive(false);
		// Sizes are taken after setup, so HideFeedback returns the thumbnail to exactly these
		// values.
		originalSize = new Vector2(layoutElement.minWidth, layoutElement.minHeight);
		originalSizeBorder =  border.GetComponent<RectTransform>().sizeDelta;
		originalSizeImg =  img.GetComponent<RectTransform>().sizeDelta;
	}

	public void HideFeedback()
	{
		var layoutElement = gameObject.GetComponent<LayoutElement>();
		layoutElement.minWidth =originalSize.x;
		layoutElement.minHeight = originalSize.y;
		border.GetComponent<RectTransform>().sizeDelta =originalSizeBorder;
		img.GetComponent<RectTransform>().sizeDelta =  originalSizeImg;
		feedbackSelect.gameObject.SetActive(false);
	}

	public void ActiveFeedback()
	{
		var layoutElement = gameObject.GetComponent<LayoutElement>();
		// Fixed sizes of 200 by 200, and 200 by 190 for the border and image, whatever the
		// original size was.
		layoutElement.minWidth = 200;
		layoutElement.minHeight = 200;
		border.GetComponent<RectTransform>().sizeDelta = new Vector2(200,190);
		img.GetComponent<RectTransform>().sizeDelta = new Vector2(200,190);
		feedbackSelect.gameObject.SetActive(true);
	}

	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Without a ButtonsManager the hover does nothing.
		if(GetComponent<ButtonsManager>() != null)
			GetComponent<ButtonsManager>().overHighLight();
	}

	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(GetComponent<ButtonsManager>() != null)
			GetComponent<ButtonsManager>().exitHighLight();
	}
}
