/*
 * Keeps a static handle to one loader overlay and shows or hides it from anywhere. In the level
 * state it also turns camera panning off while the overlay is shown. Panning comes back on when it
 * is hidden, unless the shop is open.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using Renvevo;
using UnityEngine;

public class Loader : MonoBehaviour
{
    static GameObject gameObjectLoader;

    public GameObject loader;

    void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        // Only the first Loader to wake sets the handle, and the static methods need it set.
        if (gameObjectLoader == null)
        {
            gameObjectLoader = loader;
        }
    }

    public static void Enable()
    {
        Debug.Log("Enable loader");
        gameObjectLoader.SetActive(true);
        gameObjectLoader.transform.GetChild(0).gameObject.SetActive(true);
        if (Settings.state == Settings.State.level)
        {
            Camera.main.GetComponent<ProCamera2DPanAndZoom>().AllowPan = false;
        }
    }

    public static void Disable()
    {
        Debug.Log("Disable loader");
        gameObjectLoader.SetActive(false);
        if (Settings.state == Settings.State.level)
        {
            if (!Singleton<ShopManager>.Instance.shop.gameObject.activeSelf)
                Camera.main.GetComponent<ProCamera2DPanAndZoom>().AllowPan = true;
        }
    }

    public static void blocUI()
    {
        gameObjectLoader.SetActive(true);
        // Shows the overlay to block input but hides its first child, unlike Enable, which shows
        // both.
        gameObjectLoader.transform.GetChild(0).gameObject.SetActive(false);
    }

    public static bool IsVisible()
    {
        return (gameObjectLoader.activeSelf);
    }
}
