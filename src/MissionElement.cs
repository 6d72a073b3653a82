/*
 * Drives one mission node on the learning map. RefreshElement looks up the node's LevelData for
 * the given island, decides whether it is locked, and sets its sprite, star display, requirement
 * counter and effects; the mouse handlers then scale the node on hover and pass clicks to
 * LearnMenuManager. All three mouse handlers do nothing while the shop, settings, profile,
 * character menu, loader or a tutorial step is showing. The static objectUnderMouse is shared by
 * every node and holds the one last hovered.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Renvevo;
using Renvevo.Level;

public class MissionElement : MonoBehaviour {

	// PROPRIETES
	[Header ("Mission Settings")]

	#region PUBLIC
	public int missionID;
	[HideInInspector] public bool isLocked;
	[HideInInspector] public LevelData data;
	[HideInInspector] public LevelData.Score score;
    #endregion
	public static GameObject objectUnderMouse;
	public float normalSize = 0.3f, hoverSize = 0.4f;

	// PARENTS & UI
	[Space(10), Header ("Renderers")]
	public SpriteRenderer colorRenderer;
    public SpriteRenderer cloudRenderer;
    public GameObject starContainer;
	public GameObject nextLevelContainer;
	public GameObject vfxStars;
    public GameObject vfxGlow;
    public GameObject canvasRequirement;
    public Text currentStarsText;
    public Text starsRequiredText;
    public GameObject circleParticle;
    public GameObject circleSucceed;
    public GameObject missionNumber;

    // SPRITES
    [Space(10), Header("Sprites")]
    public Sprite levelLocked;
	public Sprite levelUnlocked;
	public Sprite emptyStar;
	public Sprite fullStar;

    // Pour les étoiles de couleurs en fonction des difficultés !
    [Space(10), Header("LevelStar Sprites")]
    public List<Sprite> levelStarSprites;

    // STARS
    [Space(10), Header("Star Sprites")]
	public List<SpriteRenderer> starImages;
    
    
    public void RefreshElement(LearnMenuManager.IslandState state)
    {
		// A mission matches when its map index equals missionID and its island index equals the
		// enum value of state; with no match the node's parent is hidden and nothing else is set.
		data = LearnMenuManager.Instance.missions.Find(x => x.mapIndex == missionID && x.adventure.islandIndex == (int)state);

		if (data != null)
		{
			score = data.score;
			Singleton<ControllerSystem>.Instance.LearnLoad(gameObject, state);
        }
		else
		{
			transform.parent.gameObject.SetActive(false);
			return;
		}

		// Data is non-null here, so only missions numbered 1 or lower start unlocked; higher ones
		// stay locked unless the checks below clear them.
		isLocked = missionID > 1 || data == null;
        
        // Destroy takes effect at the end of the frame, and a new BoxCollider2D is added at the
        // end of this method, after the final sprite is chosen, so the new collider fits that
        // sprite.
        Destroy(colorRenderer.gameObject.GetComponent<BoxCollider2D>());

		if (missionID > 1 && data != null)
		{
            bool completedALL = LearnMenuManager.Instance.CheckAllRequiredMissionForMission(data);

            if (completedALL)
            {
                // Example: with 20 stars required and 12 earned, the node stays locked and the
                // canvas shows "12" and " / 20". When the required missions are not all complete,
                // the requirement canvas is left as it was.
                if (data.adventure.nbStarsRequired <= Main.UserData.statistics.nbTotalStars)
                {
                    isLocked = false;
                    canvasRequirement.SetActive(false);
                }
                else
                {
                    canvasRequirement.SetActive(true);
                    currentStarsText.text = Main.UserData.statistics.nbTotalStars.ToString();
                    starsRequiredText.text = " / " + data.adventure.nbStarsRequired.ToString();
                }
            }    
        }

		colorRenderer.sprite = isLocked ? levelLocked : levelUnlocked;
        cloudRenderer.gameObject.SetActive(!isLocked);

        nextLevelContainer.SetActive(true);
        vfxStars.SetActive(true);
        vfxGlow.SetActive(true);
        starContainer.SetActive(false);

		missionNumber.GetComponent<TextMesh>().text = missionID.ToString();

        // Locked nodes skip this block and leave both circles and the star sprites as they were.
        if (!isLocked && starContainer != null)
        {
            if (score != null)
            {
                if (score.stars > 0)
                {
                    nextLevelContainer.SetActive(false);
                    vfxStars.SetActive(false);
                    vfxGlow.SetActive(false);
                    starContainer.SetActive(true);

                    // Activate some stars and deactivate the other
                    for (int i = 0; i < score.stars; ++i)
                    {
                        starImages[i].sprite = fullStar;
                    }

                    // Stars after score.stars up to the third are emptied, so starImages needs at
                    // least three entries; the coloured sprite below takes index stars - 1, e.g. 2
                    // stars selects levelStarSprites[1].
                    for (int i = score.stars; i < 3; ++i)
                    {
                        starImages[i].sprite = emptyStar;
                    }

                    /*** ICI LE SPRITE RENDERER COLORS EN FONCTION D'ETOILES OBTENUES ! ***/

                    colorRenderer.sprite = levelStarSprites[score.stars - 1];

                    circleParticle.SetActive(false);
                    circleSucceed.SetActive(true);
                }
                else
                {
                    // isLocked is false inside this branch, so the particle circle always shows
                    // for a scored mission with zero stars.
                    circleParticle.SetActive(isLocked ? false : true);
                    circleSucceed.SetActive(false);
                }
            }
            else
            {
				circleParticle.SetActive(false);
				circleSucceed.SetActive(false);
            }
        }
        
        colorRenderer.gameObject.AddComponent<BoxCollider2D>();
    }

    // MouseOver
    public void OnMouseEnter()
    {
        if (!ShopManager.IsVisible() && !MenuSettings.IsVisible() && !Renvevo.MenuProfil.IsVisible() && !MenuCharacter.IsVisible() && !Loader.IsVisible())
        {

            // TEMPORAIRE
            if (TutoShop.instance == null || (TutoShop.instance != null && !TutoShop.instance.displayingStep))
            {
                objectUnderMouse = this.gameObject;

                this.gameObject.transform.localScale = new Vector3(hoverSize, hoverSize, 1);
            }
        }
    }

    public void OnMouseExit()
    {

        if (!ShopManager.IsVisible() && !MenuSettings.IsVisible() && !Renvevo.MenuProfil.IsVisible() && !MenuCharacter.IsVisible() && !Loader.IsVisible())
        {

            // TEMPORAIRE
            if (TutoShop.instance == null || (TutoShop.instance != null && !TutoShop.instance.displayingStep))
            {
                this.gameObject.transform.localScale = new Vector3(normalSize, normalSize, 1);
                objectUnderMouse = null;
            }
        }
    }

    public void OnMouseDown()
    {
        // Unlike hover, a click is also ignored while the mission bubble is open.
        if (!ShopManager.IsVisible() && !MenuSettings.IsVisible() && !Renvevo.MenuProfil.IsVisible() && !MenuCharacter.IsVisible() && !Loader.IsVisible() && !LearnMenuManager.Instance.bulleMission.activeSelf)
        {
            // si la popup du shop est pas visible, la popup du menu aussi et le profil aussi, on peut activer le menu de l'uile !
            // afin de savoir si on a cliquer d'abord sur la popup ou le reste...

            // TEMPORAIRE
            if (TutoShop.instance == null || (TutoShop.instance != null && !TutoShop.instance.displayingStep))
            {
                // Juste un SELECTED, sinon on lance directement la mission

                LearnMenuManager.Instance.canLaunchMission = true;

                // Launching is allowed when no node is selected or this node already is; clicking
                // a different node while another is selected clears the flag before the popup is
                // shown.
                if(LearnMenuManager.Instance.selectedElem != this && LearnMenuManager.Instance.selectedElem != null)
                    LearnMenuManager.Instance.canLaunchMission = false;

                // ON FAIT UN POP COMME POUR LES COSTUMES !
                LearnMenuManager.Instance.ShowMissionContextualPopup(this);
            }
        }
    }
}
