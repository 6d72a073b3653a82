/*
 * Button handler that finds the ServerDependantManager's ManagerEnabler by scene path when enabled
 * and disables it on click. OnClick relies on that lookup having succeeded.
 */
using UnityEngine;

public class ServerDependantManagerBtnDisable : MonoBehaviour
{
    private ManagerEnabler serverDependantManager;

    void OnEnable()
    {
        serverDependantManager = GameObject.Find("StaticAcrossScenes/ServerDependantManager").GetComponent<ManagerEnabler>();
        if (serverDependantManager == null)
        {
            Debug.LogError("MenuManagerGlobal is not to be found");
        }
    }

    public void OnClick()
    {
        serverDependantManager.Disable();
    }

}
