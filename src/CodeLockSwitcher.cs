/*
 * Toggles between the editable and locked code zones and relabels the button through its
 * localization component.
 */
using UnityEngine;
using UnityEngine.UI;

public class CodeLockSwitcher : MonoBehaviour
{

    public bool isLocked = false;
    public string lockedTextKey;
    public string customTextKey;
    public Text btnText;

    public void switchState()
    {
        isLocked = !isLocked;
        GuiEditManager.Instance.zoneCodeBlock.SetActive(!isLocked);
        GuiEditManager.Instance.zoneLockedCodeBlock.SetActive(isLocked);
        // While locked the button shows the customTextKey term; while unlocked, the lockedTextKey
        // term.
        btnText.GetComponent<I2.Loc.Localize>().SetTerm(isLocked ? customTextKey : lockedTextKey, null);
    }

}
