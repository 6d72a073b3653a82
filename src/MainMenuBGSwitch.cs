/*
 * At Start, shows the character and background for Settings.universe: corgi objects for corgi,
 * magicats objects for forest.
 */
using UnityEngine;
public class MainMenuBgSwitch : MonoBehaviour
{
    public GameObject corgiChara;
    public GameObject magicatsChara;
    public GameObject corgiBG;
    public GameObject magicatsBG;

    void Start()
    {
        // Each object tests one universe, so any other value leaves all four hidden.
        corgiChara.SetActive(Settings.universe == Universe.corgi);
        corgiBG.SetActive(Settings.universe == Universe.corgi);
        magicatsBG.SetActive(Settings.universe == Universe.forest);
        magicatsChara.SetActive(Settings.universe == Universe.forest);
    }
}
