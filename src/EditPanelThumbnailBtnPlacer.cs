/*
 * Places the thumbnail panel's buttons for the current platform at Awake. On mobile it shows the
 * background and uses each entry's positionMOB. Elsewhere it hides the background and uses
 * positionPC.
 */
using Renvevo;
using MaterialUI;
using UnityEngine;

public class EditPanelThumbnailBtnPlacer : MonoBehaviour
{

    [SerializeField]
    GameObject buttonBG;

    [SerializeField]
    EditPanelThumbnailBtnStruct[] buttonsSetup;

    /// <summary>
    /// Runs in the editor and copies each button's object name into its entry so the inspector list
    /// shows readable labels. Entries without a RectTransform keep their name.
    /// </summary>
    private void OnValidate()
    {
        for (int i = 0; i < buttonsSetup.Length; i++)
        {
            if (buttonsSetup[i].btnRectTransform != null)
            {
                buttonsSetup[i].name = buttonsSetup[i].btnRectTransform.name;
            }
        }
    }

    // Use this for initialization
    void Awake()
    {
        if (Singleton<MobileHelper>.Instance.IsPlatformMobile())
        {
            buttonBG.SetActive(true);
        }
        else
        {
            buttonBG.SetActive(false);
        }

        for (int i = 0; i < buttonsSetup.Length; i++)
        {
            RectTransform btn = buttonsSetup[i].btnRectTransform;

            if (Singleton<MobileHelper>.Instance.IsPlatformMobile())
            {
                btn.localPosition = buttonsSetup[i].positionMOB;
                btn.localScale = buttonsSetup[i].scalePC;
            }
            else
            {
                btn.localPosition = buttonsSetup[i].positionPC;
                btn.localScale = buttonsSetup[i].scalePC;
            }
        }
    }
}
