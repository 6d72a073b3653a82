/*
 * Holds a menu module's state name and its default and back buttons, and forwards navigation to
 * the ControllerSystem singleton. LaunchDataToConSys registers this module as the new situation,
 * and Back restores the previous one.
 */
using UnityEngine;
using Renvevo;

public class NavigationModulePopup : MonoBehaviour
{
    [Header("State")]
    public string state;

    [Header("Available buttons")]
    public GameObject defaultSelectedButton;

    public bool canBack;
    public GameObject backButton;

    public void LaunchDataToConSys(bool isDeeper)
    {
        ControllerSystem.Instance.SetNewSituation(this, isDeeper);
    }

    //Return to Back Module
    public void Back()
    {
        ControllerSystem.Instance.SetBackToPrevSituation();
    }

    //Manual button behaviors
    public void hoverMainMenuButton()
    {
    }

}
