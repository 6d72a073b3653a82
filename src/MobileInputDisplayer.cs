using UnityEngine;
using UnityEngine.UI;
using Renvevo;
using Renvevo.Level;
using MoreMountains.CorgiEngine;

/// <summary>
/// Shows touch controls only on mobile and only while playing. The Enable methods set flags, and
/// Update applies them to the buttons every frame.
/// </summary>
public class MobileInputDisplayer : Renvevo.Singleton<MobileInputDisplayer>
{
	[SerializeField] GameObject InputsParent;

	[SerializeField] GameObject directionalButtons;

	[SerializeField] GameObject leftArrow;

	[SerializeField] GameObject rightArrow;

	[SerializeField] GameObject downBtnActifObj;
	
	[SerializeField] GameObject virtualFloatingJoystick;
	
	[SerializeField] GameObject jumpButton;

	[SerializeField] GameObject fireButton;

	#region Editor controller

	[Space(20)]
	[SerializeField] bool toogleJoystick;

	[Space(20)]
	[SerializeField] bool toogleLeftArrow;

	[Space(20)]
	[SerializeField] bool toogleRightArrow;

    [Space(20)]
    [SerializeField] bool toogleDownArrow;

    [Space(20)]
	[SerializeField] bool toogleFire;

	[Space(20)]
	[SerializeField] bool toogleJump;

	#endregion

	bool shouldEnableJoystick;
	bool shouldEnableLeftArrow;
	bool shouldEnableRightArrow;
    bool shouldEnableDownArrow;	
    bool shouldEnableFire;
	bool shouldEnableJump;

	bool isMobile;

    bool downIsInteractable;

	/// <summary>
	/// The inspector bools act as one-shot buttons. Each flips its control's flag, then resets so
	/// it can be pressed again.
	/// </summary>
	void OnValidate()
	{
		if (toogleJoystick)
		{
			EnableJoystick(!shouldEnableJoystick);
			toogleJoystick = false;
		}

		if (toogleLeftArrow)
		{
			EnableLeftArrow(!shouldEnableLeftArrow);
			toogleLeftArrow = false;
		}

		if (toogleRightArrow)
		{
			EnableRightArrow(!shouldEnableRightArrow);
			toogleRightArrow = false;
		}

        if (toogleDownArrow)
        {
            EnableDownArrow(!shouldEnableDownArrow);
            toogleDownArrow = false;
        }
        if (toogleFire)
		{
			EnableFire(!shouldEnableFire);
			toogleFire = false;
		}

		if (toogleJump)
		{
			EnableJump(!shouldEnableJump);
			toogleJump = false;
		}
	}

	
	protected virtual void Start()
	{
		// On desktop the children and this object are deactivated, so Update never runs here.
		if (!MobileHelper.Instance.IsPlatformMobile())
		{
			isMobile = false;
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}
			gameObject.SetActive(false);
		}
		else
		{
			isMobile = true;

			// In the level with iD 9, controls start off until something calls the Enable methods.
			if(Settings.levelData.iD != 9)
			{
				EnableJoystick(true);
				EnableLeftArrow(true);
				EnableRightArrow(true);
                EnableDownArrow(true);
                EnableFire(true);
	    		EnableJump(true);
            }
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (isMobile)
		{
			AllDirectionalButtonsDisplayer();
			VirtualJoystickDisplayer();
            DownArrowDisplayer();
            RightLeftArrowDisplayer();
			FireBtnDisplayer();
			JumpBtnDisplayer();
		}
		GlobalDiplayCheck();
	}
	
	void DownArrowDisplayer()
    {
        // The down button appears only while the player is wall climbing, and only if it is also
        // enabled.
        if (GameManager.Player != null && GameManager.Player.BehaviorState.WallClimb==true)
        {
                downIsInteractable = true;
        }
        else
        {
            downIsInteractable = false;
        }
        if (shouldEnableDownArrow)
        {
            downBtnActifObj.SetActive(downIsInteractable);
        }
        else
        {
            downBtnActifObj.SetActive(false);
        }
    }

    void RightLeftArrowDisplayer()
    {
        if (shouldEnableLeftArrow)
        {
            leftArrow.SetActive(true);
        }
        else
        {
            leftArrow.SetActive(false);
        }
        if (shouldEnableRightArrow)
        {
            rightArrow.SetActive(true);
        }
        else
        {
            rightArrow.SetActive(false);
        }
    }

   

	void FireBtnDisplayer()
	{
		if (shouldEnableFire)
		{
			fireButton.SetActive(true);
		}
		else
		{
			fireButton.SetActive(false);
		}
	}

	void JumpBtnDisplayer()
	{
		if (shouldEnableJump)
		{
			jumpButton.SetActive(true);
		}
		else
		{
			jumpButton.SetActive(false);
		}
	}

	void AllDirectionalButtonsDisplayer()
	{
		// The directional group follows the controller type only. The arrows inside it use their
		// own flags.
		if (MobileHelper.Instance.controllerType == MobileHelper.ControllerType.BUTTONS)
		{
			directionalButtons.SetActive(true);
		}
		else
		{
			directionalButtons.SetActive(false);
		}
	}

	void VirtualJoystickDisplayer()
	{
		// The joystick needs both the JOYSTICK controller type and its own flag.
		if (MobileHelper.Instance.controllerType == MobileHelper.ControllerType.JOYSTICK)
		{
			if (shouldEnableJoystick)
			{
				virtualFloatingJoystick.SetActive(true);
			}
			else
			{
				virtualFloatingJoystick.SetActive(false);
			}
		}
		else
		{
			virtualFloatingJoystick.SetActive(false);
		}
	}

	/// <summary>
	/// Any one of these conditions hides the whole InputsParent, which overrides every per-button
	/// state each frame.
	/// </summary>
	void GlobalDiplayCheck()
	{
		// don't display btn is we're not in game

		bool shouldHideBtn = false;

		LevelManager.LevelState myState = LevelManager.State;

		// if game is paused hide buttons
		if (PopupPause.isPaused)
		{
			shouldHideBtn = true;
		}

		// if hasWon is true, player won the game hide btns
		if (LevelManager.hasWon)
		{
			shouldHideBtn = true;
		}

		// if is in edit mode hide btns
		if (myState == LevelManager.LevelState.Edit)
		{
			shouldHideBtn = true;
		}

		// if in tutorial hide btns
		if (myState == LevelManager.LevelState.Tutorial)
		{
			shouldHideBtn = true;
		}

		// if in on desktop hide all btns
		if(!isMobile)
		{
			shouldHideBtn = true;
		}

		// hiding all if condition are true
		if (shouldHideBtn)
		{
			InputsParent.SetActive(false);
		}
		else
		{
			InputsParent.SetActive(true);
		}
	}

	/// <summary>
	/// Method that properly handle joystick turn on off state
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableJoystick(bool enable)
	{
		// Only stores the flag. The visible change happens on the next Update.
		shouldEnableJoystick = enable;
	}

	/// <summary>
	/// Method that properly handle left arrow turn on off state
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableLeftArrow(bool enable)
	{
		shouldEnableLeftArrow = enable;
	}

	/// <summary>
	/// Method that properly handle right arrow turn on off state
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableRightArrow(bool enable)
	{
		shouldEnableRightArrow = enable;
	}

	/// <summary>
	/// Method that properly handle down arrow turn on off state
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableDownArrow(bool enable)
	{
        shouldEnableDownArrow = enable;
	}

	/// <summary>
	/// Method that properly handle fire button turn on off state
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableFire(bool enable)
	{
        shouldEnableFire = enable;
	}

	/// <summary>
	/// Method that properly handle jump button turn on off state
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableJump(bool enable)
	{
        shouldEnableJump = enable;
	}
}
