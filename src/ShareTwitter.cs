/*
 * Opens a Twitter tweet intent in the browser with a localized message and the current level's
 * link. French is chosen only for fr-FR, and each query value is escaped.
 */
using I2.Loc;
using UnityEngine;

public class ShareTwitter : MonoBehaviour
{
    string descriptionFR = "Essayez le niveau que j'ai créé dans @ExampleStudio ! 🐱";
    string descriptionEN = "Try the level I created on @ExampleStudio! 🐱";

    public void Share()
    {
        string message = LocalizationManager.CurrentLanguageCode == "fr-FR" ? descriptionFR : descriptionEN;
        string url = "http://levels.example/?gameId=" + Settings.levelData.iD;
        Application.OpenURL("http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(message) + "&url=" + WWW.EscapeURL(url) + "&related=" + WWW.EscapeURL("") + "&lang=" + WWW.EscapeURL("en"));
    }
}
