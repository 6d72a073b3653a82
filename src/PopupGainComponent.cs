/*
 * Counts an honor change into the rank display one point per step. SetRankDivision loads the
 * profile rank and honor into rankObject and sets the target, positive for a gain and negative for
 * a loss. Update then steps currentHonor toward the target, adding or removing one honor on
 * rankObject and showing the points still to come. Steps run fast until fewer than five remain,
 * then slow down, and the last step pops a fading copy of the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGainComponent : MonoBehaviour {

    public SelectDivisionRank rankObject;

    public OpenAndClosePopupManager openAndCloseModule;
    public NavigationModulePopup navigationModule;

    public Text honorText;

    private int maxHonor = 0;
    private int currentHonor = 0;
    

    /// <summary>
    /// Time since the last step; a step happens once this exceeds timingHonor.
    /// </summary>
    private float cooldownHonor = 0;
    private float timingHonor = 0;

	// Update is called once per frame
	void Update () {
        // A target of 0 does nothing. With timingHonor at 0, a step needs cooldown above 0, so
        // fast steps land every other frame.
        if(maxHonor>0 && currentHonor< maxHonor)
        {
            if (cooldownHonor > timingHonor)
            {
                UpdateHonorAddtext();
            }
            else
            {
                cooldownHonor += Time.deltaTime;
            }

        }
        else if (maxHonor < 0 && currentHonor > maxHonor)
        {
            if (cooldownHonor > timingHonor)
            {
                UpdateHonorSubtext();
            }
            else
            {
                cooldownHonor += Time.deltaTime;
            }
        }
    }

    public void OpenPopup()
    {
        openAndCloseModule.SetModeVisible();
        // Resets the step delay left by a previous run; until this runs, an earlier slow delay
        // stays in force.
        timingHonor = 0;
        navigationModule.LaunchDataToConSys(true);
    }

    public void ClosePopup()
    {
        openAndCloseModule.SetModeHide();
    }

    

    public void SetRankDivision(int honorGain)
    {
        rankObject.Initialization(Renvevo.Main.UserData.profile.rank, Renvevo.Main.UserData.profile.honor, Renvevo.Main.ranks);
        maxHonor = honorGain;
        currentHonor = 0;
        cooldownHonor = 0;
    }

    private void UpdateHonorAddtext()
    {
        cooldownHonor = 0.0f;
        currentHonor++;
        rankObject.AddHonor(1);

        int diff = maxHonor - currentHonor;
        honorText.text = "+ " + diff.ToString();

        if(diff < 5)
        {
            // Below five remaining, the delay becomes 1/(remaining+1) seconds. For a gain of 10,
            // after step 7 three remain, so the next step waits 0.25 s.
            timingHonor = 1f / (maxHonor - currentHonor + 1f);
        }
        if (maxHonor<=currentHonor)
        {
            PopJuicyText(honorText.gameObject);
        }
    }

    private void UpdateHonorSubtext()
    {
        cooldownHonor = 0.0f;
        currentHonor--;
        rankObject.SubHonor(1);

        int diff = currentHonor - maxHonor;
        honorText.text = "- " + diff.ToString();

        if (diff < 5)
        {
            timingHonor = 1f / (currentHonor - maxHonor + 1f);
        }
        if (currentHonor <= maxHonor)
        {
            PopJuicyText(honorText.gameObject);
        }
    }

    private void PopJuicyText(GameObject target)
    {
        // The copy sits at the text's position under the same parent, and nothing here destroys
        // it.
        GameObject juicying = Instantiate(target,target.transform.position, target.transform.localRotation,target.transform.parent);
        Animator anim = juicying.GetComponent<Animator>();
        if (anim != null)
        {
            anim.Play("JuicyText_Fade");
        }
    }
}
