/*
 * Mission settings panel of the level editor. It copies star thresholds, the star requirement and
 * the prerequisite mission ids from Settings.levelData.adventure into input fields, and writes
 * edits back to that shared data. Threshold and requirement edits are also sent to the server. A
 * map or island index change first loads every mission preview and is sent only when no mission
 * already holds that map and island pair. Prerequisite ids are passed on to LessonsManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Renvevo.Api;
using Renvevo.Level;
using static Renvevo.Main;

public class GeneralSettings : MonoBehaviour
{
    public Toggle ldChallengeToggle;
    public InputField threeStarsInput;
    public InputField twoStarsInput;
    public InputField oneStarInput;
    public InputField nbStarsRequired;
    public InputField requiredMissionIds;
    public InputField mapIndex;
    public InputField islandIndex;

    public void RefreshInputFields()
    {
        // Fields are filled only while tutoSteps exists, even though every value shown comes from
        // adventure.
        if (Settings.levelData.tutoSteps != null)
        {
            ldChallengeToggle.isOn = Settings.levelData.adventure.isLevelDesignChallenge;

            threeStarsInput.text = Settings.levelData.adventure.numberBlocksToUse3Stars.ToString();
            twoStarsInput.text = Settings.levelData.adventure.numberBlocksToUse2Stars.ToString();
            oneStarInput.text = Settings.levelData.adventure.numberBlocksToUse1Star.ToString();
            nbStarsRequired.text = Settings.levelData.adventure.nbStarsRequired.ToString();
            requiredMissionIds.text = string.Empty;
            if (Settings.levelData.adventure.previousMissionIds != null)
            {
                // Ids are joined with commas, so [3, 7] shows as "3,7"; OnChangeIdsRequired reads
                // the same format back.
                for (int i = 0; i < Settings.levelData.adventure.previousMissionIds.Length; i++)
                {
                    if (i > 0)
                    {
                        requiredMissionIds.text += ",";
                    }

                    requiredMissionIds.text += Settings.levelData.adventure.previousMissionIds[i].ToString();
                }
            }
        }
    }

    public void OnSettingsChanged()
    {
        if (threeStarsInput != null)
        {
            // A blank field keeps the stored value; non-numeric text makes int.Parse throw before
            // anything is sent.
            if (threeStarsInput.text != string.Empty)
            {
                Settings.levelData.adventure.numberBlocksToUse3Stars = int.Parse(threeStarsInput.text);

            }
        }
        if (twoStarsInput != null)
        {
            if (twoStarsInput.text != string.Empty)
            {
                Settings.levelData.adventure.numberBlocksToUse2Stars = int.Parse(twoStarsInput.text);
            }
        }
        if (oneStarInput != null)
        {
            if (oneStarInput.text != string.Empty)
            {
                Settings.levelData.adventure.numberBlocksToUse1Star = int.Parse(oneStarInput.text);

            }
        }

        // The server call takes the 2-star and 3-star thresholds and the star requirement
        // together, so both this handler and OnChangeRequirement send all three.
        ApiConnection.LevelMissionUpdateMissionSettings(UserData.token, Settings.levelData.iD, Settings.levelData.adventure.numberBlocksToUse2Stars, Settings.levelData.adventure.numberBlocksToUse3Stars, Settings.levelData.adventure.nbStarsRequired, null);
    }

    public void OnChangeRequirement()
    {
        Settings.levelData.adventure.nbStarsRequired = int.Parse(nbStarsRequired.text);
        ApiConnection.LevelMissionUpdateMissionSettings(UserData.token, Settings.levelData.iD, Settings.levelData.adventure.numberBlocksToUse2Stars, Settings.levelData.adventure.numberBlocksToUse3Stars, Settings.levelData.adventure.nbStarsRequired, null);
    }

    public void OnChangeIndex()
    {
        // The index check needs the full mission list, so it runs in the callback once the
        // previews have loaded.
        ApiConnection.LevelMissionLoadAllPreview(CallbackLoadAllMissionPreview);
    }

    private void CallbackLoadAllMissionPreview(object obj, int errorCode = -1)
    {
        int mapIndex = -1;
        int islandIndex = -1;

        // A null result stops the update; a result that is not a list would make the cast throw.
        List<LevelData> allMissions = (List<LevelData>)obj;
        if (allMissions == null) return;

        if (!string.IsNullOrEmpty(this.mapIndex.text))
        {
            mapIndex = int.Parse(this.mapIndex.text);
        }
        else
        {
            // A blank map field falls back to the current mission's map index.
            mapIndex = Settings.levelData.mapIndex;
        }
        if (!string.IsNullOrEmpty(this.islandIndex.text))
        {
            islandIndex = int.Parse(this.islandIndex.text);
        }
        else
        {
            // A blank island field falls back to the current mission's island index.
            islandIndex = Settings.levelData.adventure.islandIndex;
        }

        // Any mission with the same map and island pair blocks the change: it is logged and
        // nothing is sent. For example, if map 2 with island 1 is already in use, no update is
        // made.
        LevelData data = allMissions.Find(x => x.mapIndex == mapIndex && x.adventure.islandIndex == islandIndex);
        if (data != null)
        {
            Debug.LogError("INDEX " + mapIndex + " ALREADY GIVEN TO " + data.name + " ID: " + data.iD + " ISLAND: " + data.adventure.islandIndex);
            return;
        }

        ApiConnection.LevelMissionUpdateIndex(UserData.token, Settings.levelData.iD, mapIndex, islandIndex, null);
    }

    public void OnChangeIdsRequired()
    {
        string[] ids = requiredMissionIds.text.Split(',');
        bool isIdsFilled = false;
        // The array keeps one slot per comma-separated entry, so "3,,7" gives [3, 0, 7] and blank
        // entries stay 0.
        Settings.levelData.adventure.previousMissionIds = new int[ids.Length];

        for (int i = 0; i < ids.Length; i++)
        {
            if (!string.IsNullOrEmpty(ids[i]))
            {
                Settings.levelData.adventure.previousMissionIds[i] = int.Parse(ids[i]);
                isIdsFilled = true;
            }
        }

        // If every entry was blank, as with an empty field, the ids become null rather than an
        // array of zeros.
        if (!isIdsFilled)
        {
            Settings.levelData.adventure.previousMissionIds = null;
        }

        LessonsManager.instance.UpdateRequiredIds(Settings.levelData.adventure.previousMissionIds);
    }

    public void OnLDChallengeToggleChanged(bool value)
    {
        Settings.levelData.adventure.isLevelDesignChallenge = value;
    }
}
