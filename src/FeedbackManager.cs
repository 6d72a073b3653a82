/*
 * Controls a slide-out feedback and social panel. switchState tweens it along local x between an
 * open and a closed position, and the buttons open social pages, a feedback form or a prefilled
 * mail. Every frame, Update shows the panel through its CanvasGroup alpha in the main scene or
 * while the level is in edit mode, and hides it otherwise. The main-scene flag is refreshed
 * through SceneManager.sceneLoaded, which Start subscribes to and OnDestroy removes. Awake stores
 * the component in a static instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Renvevo.Level;
using I2.Loc;

public class FeedbackManager : MonoBehaviour {

	public static FeedbackManager instance;

	private void Awake()
	{
		// If several instances exist, the last Awake wins. canvasGroup is null when the object has
		// no CanvasGroup, and Update then does nothing.
		instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
    }

	public bool isOpen;
	private bool isMoving;
	
	private float smoothTime = 0.1f;
	private float curVelocity;
	private float posXWhenOpen = -65;
	private float posXWhenClosed;

    /// <summary>
    /// Starts true, so the panel shows until a scene load reports a different scene.
    /// </summary>
    private bool isMainScene = true;

    private CanvasGroup canvasGroup;

    void Start()
	{
		isOpen = false;
		isMoving = false;

        SceneManager.sceneLoaded += SceneChanged;
	}

    private void OnDestroy()
    {
        // Unsubscribing stops the static sceneLoaded event from calling into this destroyed
        // component.
        SceneManager.sceneLoaded -= SceneChanged;
    }

    private void Update()
    {
        if (canvasGroup != null)
        {
            if (isMainScene || LevelManager.State == LevelManager.LevelState.Edit)
            {
                canvasGroup.alpha = 1f;
            }
            else
            {
                canvasGroup.alpha = 0f;
             }
        }
    }

    /// <summary>
    /// isOpen flips as soon as the 0.2 s tween starts, not when it ends, and the move is on local
    /// x.
    /// </summary>
    public void switchState()
	{
		if (isOpen)
		{
            iTween.MoveTo(gameObject, iTween.Hash("x", posXWhenClosed, "time", 0.2, "islocal", true, "easetype", iTween.EaseType.easeInOutQuint));
        }
		else
		{
            iTween.MoveTo(gameObject, iTween.Hash("x", posXWhenOpen, "time", 0.2, "islocal", true, "easetype", iTween.EaseType.easeInOutQuint));
        }
		isOpen = !isOpen;
	}

	public void goToFb()
	{
		goToUrl("https://www.facebook.com/examplegame/");
	}

	public void goToTwitter()
	{
		goToUrl("https://twitter.com/ExampleGame");
	}

	public void goToInsta()
	{
		goToUrl("https://www.instagram.com/example_game/");
	}

	public void goToDiscord()
	{
        goToUrl("https://discord.gg/example");
	}

	public static void goToUrl(string s)
	{
		Application.OpenURL(s);
	}

	public void goToTypeForm()
	{
		string language = LocalizationManager.CurrentLanguageCode;
		if (language == "fr-FR")
		{
			Application.OpenURL("https://feedback.example/to/form");
		}
		else
		{
			Application.OpenURL("https://feedback.example/to/form");
		}
	}

    public void sendMail()
    {
        string subject = LocalizationManager.GetTermTranslation("mailSubjectBugsReportAndSuggestions");
        string body = LocalizationManager.GetTermTranslation("mailFormSuggestionRequest");
        string bodybug = LocalizationManager.GetTermTranslation("mailFormBugReportRequest");
        string bodyadd = LocalizationManager.GetTermTranslation("mailFormRequestAddInfo");
        string specifications = LocalizationManager.GetTermTranslation("specifications");
        // %0A is a URL-encoded line feed, so each spec lands on its own line in the mail body.
        specifications = specifications + "Device Model : " + SystemInfo.deviceModel + "%0A";
        specifications = specifications + "Version: " + Application.version + "%0A";
		specifications = specifications + "Operating System : " + SystemInfo.operatingSystem + "%0A";
        specifications = specifications + "Screen Size : " + Screen.width + "x" + Screen.height;
        // The body is the suggestion prompt, the bug prompt and the extra-info prompt, each
        // followed by four line feeds, then a -- separator line and the device specs.
        Application.OpenURL("mailto:you_can_reply@game.example?" + "subject=" + subject + "&body=" + body + "%0A%0A%0A%0A" + bodybug + "%0A%0A%0A%0A" + bodyadd + "%0A%0A%0A%0A" + "--%0A" + specifications);
    }

    void SceneChanged(Scene scene,  LoadSceneMode mode)
    {
        // Any load, single or additive, sets the flag from the loaded scene's name; mode is not
        // read.
        isMainScene = scene.name == "MainScene";
    }
}
