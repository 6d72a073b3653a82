/*
 * Opens a Facebook feed dialog in the browser to share the current level's link. The text is
 * French when the localization language is fr-FR and English otherwise. Every query value is
 * URL-escaped.
 */
using I2.Loc;
using UnityEngine;

public class ShareFacebook : MonoBehaviour
{
    string appID = "YOUR_FACEBOOK_APP_ID";
    string descriptionFR = "Essayez le niveau que j'ai créé dans @ExampleStudio ! 😺";
    string descriptionEN = "Try the level I created on @ExampleStudio! 😺";

    public void Share()
    {
        string message = LocalizationManager.CurrentLanguageCode == "fr-FR" ? descriptionFR : descriptionEN;
        string url = "http://levels.example/?gameId=" + Settings.levelData.iD;
        Application.OpenURL("https://www.facebook.com/dialog/feed?app_id=" + appID + "&link=" + WWW.EscapeURL(url) + "&name=" + WWW.EscapeURL("Renvevo") + "&description=" + WWW.EscapeURL(message));
    }
}
