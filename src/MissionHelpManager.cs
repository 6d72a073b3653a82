/*
 * Loads the current level's three adventure help texts into a DialogueZone on a child object and
 * starts that dialogue on a click or after a delay.
 */
using System.Collections;
using UnityEngine;

public class MissionHelpManager : MonoBehaviour
{
    void Start()
    {
        UpdateDialogues();
    }

    /// <summary>
    /// Runs only in Adventure or God state with level data loaded; otherwise the zone keeps its
    /// earlier lines.
    /// </summary>
    public void UpdateDialogues()
    {
        if (Settings.state == Settings.State.Adventure || Settings.state == Settings.State.God)
        {
            if (Settings.levelData != null)
            {
                setDialogues(new string[]
                {
                    Settings.levelData.adventure.help1,
                    Settings.levelData.adventure.help2,
                    Settings.levelData.adventure.help3
                });
            }
        }
    }

    public void setDialogues(string[] dialogues)
    {
        MoreMountains.CorgiEngine.DialogueZone dialogueZone = GetComponentInChildren<MoreMountains.CorgiEngine.DialogueZone>();

        dialogueZone.Dialogue = dialogues;
    }

    /// <summary>
    /// Must be run with StartCoroutine; it waits delay seconds of scaled time before launching.
    /// </summary>
    public IEnumerator startHelpWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        launchDialog();
    }

    public void launchDialog()
    {
        if (GetComponentInChildren<MoreMountains.CorgiEngine.DialogueZone>() != null)
        {
            GetComponentInChildren<MoreMountains.CorgiEngine.DialogueZone>().StartDialogue();
        }
    }

    /// <summary>
    /// Clicks are ignored in edit mode under God state; otherwise a click replays the help.
    /// </summary>
    void OnMouseDown()
    {
        if (MainManager.instance.isInEditMode)
        {
            if (Settings.state == Settings.State.God)
            { return; }
        }

        launchDialog();
    }
}
