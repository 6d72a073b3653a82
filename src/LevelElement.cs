/*
 * Handles hover and clicks on level elements in the create menu. Hovering plays or stops a
 * particle effect. A click records the element in shared static fields and opens the level bubble
 * in a mode chosen from the element's flags and data. Each handler does nothing while a shop,
 * settings, profile or character menu is visible.
 */
using Renvevo;
using Renvevo.Level;
using Renvevo.Utilities;
using UnityEngine;

public class LevelElement : MonoBehaviour
{
	/// <summary>
	/// Static, so shared by every LevelElement; both hold the element last pressed.
	/// </summary>
	public static GameObject	objectUnderMouse;
	public static GameObject	selectedElement;
    [HideInInspector]
    public bool isBlocked;
	public bool	isBuyable;
    public bool isCheckPoint;
    public int availableAtLevel;
    public ParticleSystem	hoverParticle;
	public LevelData levelData;
	[HideInInspector]
	public int coinValue = 1;
    [HideInInspector]
    public int diamondValue = 1;

    public void OnMouseEnter()
    {
        if(!ShopManager.IsVisible() && !MenuSettings.IsVisible() && !MenuProfil.IsVisible() && !MenuCharacter.IsVisible ())
        {
            // Outside the tutorial only checkpoints react; during the tutorial only objects whose
            // name contains "Clone" react.
            if ((isCheckPoint && TutoCreateManager.instance == null) || (TutoCreateManager.instance != null && gameObject.name.Contains("Clone")))
                hoverParticle.Play();
        }
    }

    public void OnMouseExit()
    {
        if (!ShopManager.IsVisible() && !MenuSettings.IsVisible() && !MenuProfil.IsVisible() && !MenuCharacter.IsVisible ())
        {
            if ((isCheckPoint && TutoCreateManager.instance == null) || (TutoCreateManager.instance != null && gameObject.name.Contains("Clone")))
            {
                // Particles stop only on the element last pressed, and only if nothing is selected
                // or the detail popup is closed.
                if (objectUnderMouse != null && objectUnderMouse.GetInstanceID() == gameObject.GetInstanceID())
                {
                    if (selectedElement == null || !CreateMenuManager.instance.popUpDetailIsOpen)
                    {
                        hoverParticle.Stop();
                        hoverParticle.Clear();
                    }
                }
            }
        }
    }

    public void OnMouseDown()
    {
        if (!ShopManager.IsVisible() && !MenuSettings.IsVisible() && !MenuProfil.IsVisible() && !MenuCharacter.IsVisible() && !Loader.IsVisible())
        {
            // A click inside the open bubble is ignored, so it does not select the element behind
            // it.
            if (CreateMenuManager.instance.bulleLevel.activeSelf && CreateMenuManager.instance.currentBubble != null
                && RectTransformUtility.RectangleContainsScreenPoint(CreateMenuManager.instance.currentBubble.GetComponent<RectTransform>(), Common.CursorWorldPos))
                return;

			bool needsTuto = TutoCreateManager.instance != null;
            if (!needsTuto || (needsTuto && gameObject.name.Contains("Clone")))
            {
                objectUnderMouse = gameObject;
                selectedElement = objectUnderMouse;

                if (selectedElement == null)
                    return;

                CreateMenuManager.instance.popUpDetailIsOpen = true;

                // Created when levelData has an iD other than -1 and the element isn't blocked.
                // Otherwise Empty if neither blocked nor buyable, Buyable if buyable, else
                // Blocked. For example, a blocked and buyable element gives Buyable.
                CreateMenuManager.instance.ShowBulleLevel(levelData != null && levelData.iD != -1 && !isBlocked ? CreateMenuManager.BulleLevelMode.Created : !isBlocked && !isBuyable ? CreateMenuManager.BulleLevelMode.Empty : isBuyable ? CreateMenuManager.BulleLevelMode.Buyable : CreateMenuManager.BulleLevelMode.Blocked, transform.position, levelData, availableAtLevel, needsTuto);
                if (needsTuto && Renvevo.Main.UserData.profile.editTutorialStep == 1)
					TutoCreateManager.instance.LaunchTutoLevel();
            }
        }
    }
}
