/*
 * Makes a category button the single selected one through the static selectedElement shared by all
 * instances. Selecting shrinks the previous button back to scale 1 in 0.05 s and hides its
 * content. It then grows this one to 1.3 in 0.2 s and shows its content and translated title.
 */
using UnityEngine;

public class ScriptCategoryAnim : MonoBehaviour
{
    public static GameObject    selectedElement;
    public static ScriptCategoryAnim objectUnderMouse;
    public GameObject categoryContent;
    public string categoryTextKey;

    //called on click
    public void onSelectElement()
    {
        //Revert last selcted button
        if (selectedElement != null)
        {
            selectedElement.GetComponent<ScriptCategoryAnim>().categoryContent.SetActive(false);
            iTween.ScaleTo(selectedElement, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 0.05, "easetype", iTween.EaseType.easeOutBack));
        }

        //set active button image gameobject
        if (categoryContent != null)
            categoryContent.SetActive(true);

        selectedElement = this.gameObject;
        iTween.ScaleTo(selectedElement, iTween.Hash("x", 1.3f, "y", 1.3f, "z", 1.3f, "time", 0.2, "easetype", iTween.EaseType.easeOutBack));
        
        GuiEditManager.Instance.categoryTextSelected.text = I2.Loc.LocalizationManager.GetTermTranslation(this.categoryTextKey);
        GuiEditManager.Instance.updateCodeLayout();
        // The code layout is updated now and again through a coroutine run on GuiEditManager.
        GuiEditManager.Instance.StartCoroutine(GuiEditManager.Instance.updateCodeLayoutAfterFrame());
    }
}
