/*
 * Share popup for a level link. shareLink and source are static, so the last values assigned apply
 * to every instance. The Twitter and Facebook buttons post the localized embed text with the link,
 * the generic button hands the link to Tools.shareLevel, and each of the three logs a Share
 * analytics event carrying source.
 */
using Renvevo.Utilities;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShareLevelPopup : MonoBehaviour {

    public static string shareLink = "https://www.game.example/game/?gameId=0000000";
    /// <summary>
    /// Sent as the source field of each share event; it is null until assigned.
    /// </summary>
    public static string source;

    public Text shareBtnText;
    public InputField inputField;

    public void init()
    {
        inputField.text = shareLink;
    }

    public void twitterShare()
    {
        // The link is appended directly after the translation, so any separating space must be
        // part of the translated text.
        UM_ShareUtility.TwitterShare(LocalizationManager.GetTermTranslation("ShareEmbedText") + shareLink);

        Dictionary<string, object> extraData = new Dictionary<string, object>() {
                    { "source", source}
            };
        AnalyticsCustom.sendEvent("Share", "ShareLevelTwitter", string.Empty, -1, extraData);
    }

    public void facebookShare()
    {
        UM_ShareUtility.FacebookShare(LocalizationManager.GetTermTranslation("ShareEmbedText") + shareLink);

        Dictionary<string, object> extraData = new Dictionary<string, object>() {
                    { "source", source}
            };
        AnalyticsCustom.sendEvent("Share", "ShareLevelFacebook", string.Empty, -1, extraData);
    }

    public void btn_Share()
    {
        Dictionary<string, object> extraData = new Dictionary<string, object>() {
                    { "source", source}
            };
        AnalyticsCustom.sendEvent("Share", "ShareLevel", string.Empty, -1, extraData);
        Tools.shareLevel(shareLink, "MenuCreate");
        

    }

    public void activateInputField()
    {
        Tools.copyToClipboard(shareLink, string.Empty);
    }

    public void desactivateInputField()
    {
        
    }

    public void refreshInputField()
    {
        // Re-reads shareLink, picking up a link that changed since init.
        init();
    }
}
