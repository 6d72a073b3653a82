/*
 * Drives a tabbed menu of four panels and four buttons. ChangeCategory shows only the chosen panel
 * and gives its button the thumbTaken sprite, while the other three buttons get thumbIdle. Start
 * opens the controller panel when ControllerSystem reports a controller, and the play panel
 * otherwise.
 */
using Renvevo;
using UnityEngine;

public class ControlManager : MonoBehaviour
{
    public GameObject       btnController;
    public GameObject       btnPlay;
    public GameObject       btnEdit;
    public GameObject       btnMenu;
    public GameObject       panelController;
    public GameObject       panelPlay;
    public GameObject       panelEdit;
    public GameObject       panelMenu;
    GameObject              alreadyPanel;
    public Sprite           thumbTaken;
    public Sprite           thumbIdle;

    private void Start()
    {
        ChangeCategory(ControllerSystem.Instance.hasController ? panelController : panelPlay);
    }
    
    public void ChangeCategory(GameObject a)
    {
        // alreadyPanel remembers the last choice, so a repeated call with the same panel skips
        // every update; a panel matching none of the four hides all panels and idles all buttons.
        if (a == alreadyPanel)
            return;

        alreadyPanel = a;

        panelController.SetActive(a == panelController ? true : false);
        panelPlay.SetActive(a == panelPlay ? true : false);
        panelEdit.SetActive(a == panelEdit ? true : false);
        panelMenu.SetActive(a == panelMenu ? true : false);

        btnController.GetComponent<UnityEngine.UI.Image>().sprite = a == panelController ? thumbTaken : thumbIdle;
        btnPlay.GetComponent<UnityEngine.UI.Image>().sprite = a == panelPlay ? thumbTaken : thumbIdle;
        btnEdit.GetComponent<UnityEngine.UI.Image>().sprite = a == panelEdit ? thumbTaken : thumbIdle;
        btnMenu.GetComponent<UnityEngine.UI.Image>().sprite = a == panelMenu ? thumbTaken : thumbIdle;
    }
}
