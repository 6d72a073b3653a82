/*
 * Drives the sign-up and log-in form. Awake publishes the instance, maps error ids to localization
 * keys and orders the three fields for Tab. OnSubscribeClick and OnClassicLogin open the form and
 * set isCreatingAccount, which decides three things: whether validation runs, whether Tab reaches
 * the pseudo field, and whether Register or Login is called. In sign-up mode CheckBasicSecurity
 * marks local errors and asks the server whether the mail and pseudo are taken. Those answers
 * arrive through callbacks that add more markers, and each field reuses one marker through its
 * InputErrorField.
 */
using MaterialUI;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;
using Assets.Scripts.GUI;
using Renvevo;
using Renvevo.Api;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Facepunch.Steamworks;

public class ConnectionPanel : MonoBehaviour
{
    [Space(10), Header("Connection")]
    public InputField inputMail;
    public InputField inputPwd;
    public InputField inputPseudo;
    public GameObject switchCoModePos;

    public string[] punchlineList;
    public Text punchline;

    public GameObject errorPrefab;

    public Button validateInscription;
    public Button inscriptionBtn;
    public Button alreadyAccountBtn;
    public Button FBBtn;
    public Button twitterBtn;
    public Button resetPassBtn;
    public GameObject fieldContainer;
    public GameObject steamBtnObj;
    public GameObject AppleBtnObj;
    public GameObject googlePlayGamesBtnObj;
    public GameObject orLine;
    public GameObject orText;

    public static ConnectionPanel instance;

    public bool isValidPwd = false;
    public bool isValidMail = false;
    const string emailRegex = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";

    public bool isCreatingAccount = true;
    /// <summary>
    /// Tab order is 0 mail, 1 password, 2 pseudo, filled from the inspector fields in Awake.
    /// </summary>
    private InputField[] inputList = new InputField[3];
    private int currentInput = 0;
    /// <summary>
    /// Stays true while Tab is held, so one press moves focus by one field rather than once per
    /// frame.
    /// </summary>
    private bool toggleTab = false;

    /// <summary>
    /// True until either mode button is first pressed. That first press moves both mode buttons to
    /// switchCoModePos, and later presses only replay animations.
    /// </summary>
    private bool isFirstClick = true;

    /// <summary>
    /// Keys 0 to 8 map to localization terms for the marker text. CheckBasicSecurity, the callbacks
    /// and ShowLoginError index this directly, so every id used there must exist here.
    /// </summary>
    private Dictionary<int, string> IDerrorToTxt;

    /// <summary>
    /// Minimum lengths, also handed to the marker as the number to display. For example, a
    /// 5-character password fails against 8.
    /// </summary>
    static int CHARA_PWD_LIMIT = 8;
    static int CHARA_PSEUDO_LIMIT = 2;

    private void Awake()
    {
        IDerrorToTxt = new Dictionary<int, string>
        {
            {0, "connect_error_mailRequired2"},
            {1, "connect_error_pseudoRequired"},
            {2, "connect_error_pwdRequired" },
            {3, "connect_error_wrongMail"},
            {4, "connect_error_pwdTooShort"},
            {5, "connect_error_pseudoTooShort"},
            {6, "connect_error_wrongMailOrPwd"},
            {7, "connect_error_mailAlreadyUsed"},
            {8, "connect_error_pseudoAlreadyUsed" }
        };

        instance = this;

        inputList[0] = inputMail;
        inputList[1] = inputPwd;
        inputList[2] = inputPseudo;
    }

	// Use this for initialization
	void Start () {
        if (fieldContainer != null)
            fieldContainer.SetActive(false);

        // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
        // be picked.
        if (punchlineList.Length > 0)
            punchline.text = punchlineList[UnityEngine.Random.Range(0, punchlineList.Length)];

        // Mobile shows Google Play Games and the "or" separators, other platforms show Steam, and
        // the Apple button is hidden on both.
        if (Singleton<MobileHelper>.Instance.IsPlatformMobile())
		{
			if (steamBtnObj != null)
				steamBtnObj.SetActive (false);
			if (googlePlayGamesBtnObj != null)
				googlePlayGamesBtnObj.SetActive (true);
			if (AppleBtnObj != null)
				AppleBtnObj.SetActive (false);

			orLine.SetActive (true);
			orText.SetActive (true);
		}
		else 
		{
			if (steamBtnObj != null)
				steamBtnObj.SetActive (true);
			if (googlePlayGamesBtnObj != null)
				googlePlayGamesBtnObj.SetActive (false);
			if (AppleBtnObj != null)
				AppleBtnObj.SetActive (false);
		}
	}

	// Update is called once per frame
	void Update () {
        // Return validates the current mode like the button does, but without first removing old
        // markers.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            validateConnection();
        }

        if (Input.GetKey(KeyCode.Tab) && !toggleTab)
        {
            toggleTab = true;
            // Advance and wrap, so 2 goes back to 0. In login mode the pseudo field is hidden, so
            // landing on 2 also becomes 0: from password (1), Tab gives 2 and then 0, which
            // selects mail.
            if (++currentInput > inputList.Length - 1)
                currentInput = 0;

            if (currentInput == 2 && !isCreatingAccount)
                currentInput = 0;

            inputList[currentInput].Select();
        }
        else if (!Input.GetKey(KeyCode.Tab))
        {
            toggleTab = false;
        }
    }

    public void switchConnectMode()
    {
        Debug.LogError("haha");
        isCreatingAccount = !isCreatingAccount;
    }

    /// <summary>
    /// Sign-up calls Register only when every local check passes. Login always calls Login, since
    /// CheckBasicSecurity does nothing outside sign-up mode and returns true.
    /// </summary>
    public void validateConnection()
    {
        bool check = CheckBasicSecurity();
        if (isCreatingAccount && check)
        {
            Main.Register(inputMail.text, inputPwd.text, inputPseudo.text);
            ABTestingManager.instance.createABTestingNumber();
        }
        else if (!isCreatingAccount)
        {
            Main.Login(inputMail.text, inputPwd.text);
        }
    }

    public void deleteAllPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        Debug.Log("All players prefs deleted");
    }

    /// <summary>
    /// Runs every check instead of stopping at the first failure, so each field can get a marker. A
    /// later failure on the same field replaces the earlier text because the marker is reused. For
    /// example, an empty mail fails both the required and regex checks and ends up showing the
    /// wrong-mail message.
    /// </summary>
    bool CheckBasicSecurity()
    {
        bool result = true;

        if (isCreatingAccount)
        {
            if (inputMail.text == String.Empty)
            {
                AddErrorMarker(inputMail.transform, IDerrorToTxt[0]);
                result = false;
            }

            if (inputPseudo.text == String.Empty)
            {
                AddErrorMarker(inputPseudo.transform, IDerrorToTxt[1]);
                result = false;
            }

            if (inputPwd.text == String.Empty)
            {
                AddErrorMarker(inputPwd.transform, IDerrorToTxt[2]);
                result = false;
            }

            if (!Regex.IsMatch(inputMail.text, emailRegex, RegexOptions.IgnoreCase))
            {
                AddErrorMarker(inputMail.transform, IDerrorToTxt[3]);
                result = false;
            }

            if (inputPwd.text.Length < CHARA_PWD_LIMIT)
            {
                AddErrorMarker(inputPwd.transform, IDerrorToTxt[4], CHARA_PWD_LIMIT);
                result = false;
            }


            if (inputPseudo.text.Length < CHARA_PSEUDO_LIMIT)
            {
                AddErrorMarker(inputPseudo.transform, IDerrorToTxt[5], CHARA_PSEUDO_LIMIT);
                result = false;
            }

            // These lookups answer through the two callbacks below and only add markers. The
            // returned result comes from the local checks above.
            ApiConnection.CheckIfEmailExist(inputMail.text, CheckIfEmailExist);
            ApiConnection.CheckIfUsernameExist(inputPseudo.text, CheckIfUsernameExist);
        }

        return result;
    }

    void CheckIfEmailExist(object answer, int errorCode = -1)
    {
        // A null answer counts the same as true, so an empty reply marks the mail as already used.
        // A non-null answer must be a boxed bool, or the cast throws.
        bool emailExist = (answer == null) || (bool) answer;

        if (emailExist)
        {
            AddErrorMarker(inputMail.transform, IDerrorToTxt[7]);
        }
    }

    void CheckIfUsernameExist(object answer, int errorCode = -1)
    {
        // Same rule as the mail check: null or true marks the pseudo as taken.
        bool usernameExist = (answer == null) || (bool)answer;

        if (usernameExist)
        {
            AddErrorMarker(inputPseudo.transform, IDerrorToTxt[8]);
        }
    }

    public void ShowLoginError()
    {
        // Shows only in login mode, with the message placed on the password field.
        if (!isCreatingAccount)
            AddErrorMarker(inputPwd.transform, IDerrorToTxt[6]);
    }

    /// <summary>
    /// Keeps at most one marker per field. The first error instantiates the prefab under this panel
    /// at the field's world position and registers it with the field's InputErrorField. Later
    /// errors only change its text. nbChar is the number the text shows, such as 8 for a short
    /// password, and 0 for messages without one.
    /// </summary>
    void AddErrorMarker(Transform target,string pReason, int nbChar = 0)
    {
        GameObject marker = target.GetComponent<InputErrorField>().GetErrorMarker();

        if (marker == null)
        {
            marker = Instantiate(errorPrefab);
            marker.transform.SetParent(gameObject.transform, false);
            marker.transform.position = target.position;
            target.GetComponent<InputErrorField>().SetErrorMarker(marker);
        }

        marker.GetComponent<warningPanelError>().SetTxt(pReason, nbChar);
    }

    public void createFamily()
    {
        string mail = inputMail.text;
        string pwd = inputPwd.text;
        string pseudo = inputPseudo.text;
    }

    public void connectToFamily()
    {
        string mail = inputMail.text;
        string pwd = inputPwd.text;
    }

    public void OnFBLogin()
    {
    }

    public void OnTwitterLogin()
    {
    }

    /// <summary>
    /// Prompts for an email and, if it is not empty, asks the server to send a reset. The reply is
    /// handled by OnResetPasswordCallback.
    /// </summary>
    public void OnResetPassword()
    {
        DialogManager.ShowPrompt(I2.Loc.LocalizationManager.GetTermTranslation("Your Email"),
        (string inputFieldValue) =>
        {
            if (inputFieldValue != String.Empty)
            {
                Debug.LogWarning("Reset Password request send");
                ApiConnection.UserResetPassword(inputFieldValue, OnResetPasswordCallback);
            }
        },
        LocalizationManager.GetTermTranslation("OK"),
        LocalizationManager.GetTermTranslation("Type in your email address"),
        MaterialIconHelper.GetIcon("email"),
        () =>
        {
            Debug.Log("Cancel");
        },
        LocalizationManager.GetTermTranslation("Cancel"));
    }

    public void OnResetPasswordCallback(object objectFromServer, int errorCode = -1)
    {
        // A null reply is shown as an unknown email, and any other reply is treated as success.
        if (objectFromServer == null)
        {
            DialogManager.ShowAlert(LocalizationManager.GetTermTranslation("Email unknown"),
             () =>
             {
             },
             LocalizationManager.GetTermTranslation("OK"), LocalizationManager.GetTermTranslation("Error"),
             MaterialIconHelper.GetIcon("error"));
        }
        else
        {
            DialogManager.ShowAlert(LocalizationManager.GetTermTranslation("Password recovery"),
                () =>
                {
                },
                LocalizationManager.GetTermTranslation("OK"), LocalizationManager.GetTermTranslation("Done"),
                MaterialIconHelper.GetIcon("email"));
        }
    }

    void ClearAllInputs()
    {
            inputPwd.text = String.Empty;
            inputMail.text = String.Empty;
            inputPseudo.text = String.Empty;
    }

    /// <summary>
    /// Switches to sign-up: shows the pseudo field, hides reset password, relabels the validate
    /// button and closes the sign-up button.
    /// </summary>
    public void OnSubscribeClick()
    {
        Singleton<ControllerSystem>.Instance.SetConnection(false, twitterBtn, validateInscription, inscriptionBtn, alreadyAccountBtn);

        fieldContainer.SetActive(true);
        resetPassBtn.gameObject.SetActive(false);
        inputPseudo.gameObject.SetActive(true);
        validateInscription.gameObject.GetComponentInChildren<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation("Sign up");

        inscriptionBtn.gameObject.GetComponent<Animator>().SetTrigger("onClose");

        if (isFirstClick)
        {
            fieldContainer.GetComponent<Animator>().SetTrigger("onOpen");
            inscriptionBtn.transform.position = switchCoModePos.transform.position;
            inscriptionBtn.transform.Find("Image").gameObject.SetActive(false);    // mort au bonhomme
            alreadyAccountBtn.transform.position = switchCoModePos.transform.position;
            alreadyAccountBtn.transform.Find("Image").gameObject.SetActive(false);    // mort au bonhomme
        }
        else
        {
            fieldContainer.gameObject.GetComponent<Animator>().Play("loginBouingBouing");
            // isCreatingAccount still holds the previous mode here, so the login button reopens
            // only when switching over from login.
            if (!isCreatingAccount)
            {
                alreadyAccountBtn.gameObject.GetComponent<Animator>().SetTrigger("onOpen");
            }
        }
        isCreatingAccount = true;
        isFirstClick = false;
    }

    /// <summary>
    /// Mirror of OnSubscribeClick for login: hides the pseudo field, shows reset password and
    /// closes the login button.
    /// </summary>
    public void OnClassicLogin()
    {
        Singleton<ControllerSystem>.Instance.SetConnection(true, twitterBtn, validateInscription, inscriptionBtn, alreadyAccountBtn);

        fieldContainer.SetActive(true);
        inputPseudo.gameObject.SetActive(false);
        resetPassBtn.gameObject.SetActive(true);
        validateInscription.gameObject.GetComponentInChildren<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation("Se Connecter");
        alreadyAccountBtn.gameObject.GetComponent<Animator>().SetTrigger("onClose");

        if (isFirstClick)
        {
            fieldContainer.gameObject.GetComponent<Animator>().SetTrigger("onOpen");
            inscriptionBtn.transform.position = switchCoModePos.transform.position;
            inscriptionBtn.transform.Find("Image").gameObject.SetActive(false);    // mort au bonhomme
            alreadyAccountBtn.transform.position = switchCoModePos.transform.position;
            alreadyAccountBtn.transform.Find("Image").gameObject.SetActive(false);    // mort au bonhomme
        }
        else
        {
            fieldContainer.gameObject.GetComponent<Animator>().Play("loginBouingBouing");
            // Still the previous mode, so the sign-up button reopens only when switching over from
            // sign-up.
            if (isCreatingAccount)
            {
                inscriptionBtn.gameObject.GetComponent<Animator>().SetTrigger("onOpen");
            }
        }

        isCreatingAccount = false;
        isFirstClick = false;
    }

    /// <summary>
    /// Removes old markers from all three fields so only this attempt's errors show, then
    /// validates. The password field is emptied afterwards whether or not the attempt passed.
    /// </summary>
    public void OnValidateInscription()
    {
        inputMail.GetComponent<InputErrorField>().DestroyMarker();
        inputPseudo.GetComponent<InputErrorField>().DestroyMarker();
        inputPwd.GetComponent<InputErrorField>().DestroyMarker();
        validateConnection();
        inputPwd.text = String.Empty;
    }
}
