/*
 * Shows the player's division and level with an honor progress bar. Initialization decodes the
 * rank and loads the honor thresholds. AddHonor and SubHonor move the honor total and step the
 * rank up or down one level when the relative honor leaves its range. DefineRank recomputes the
 * relative honor and the honor needed for the next level from the thresholds, and DisplayRank
 * draws the result.
 */
using System.Collections.Generic;
using Renvevo.Api;
using UnityEngine;
using UnityEngine.UI;

public class SelectDivisionRank : MonoBehaviour
{
	public Text level;

	public Text honor;

	public RectTransform honorBar;

	public int progressBarMinSize;

	public int progressBarMaxSize;

	public List<Sprite> ranks = new List<Sprite>();

	private Image imgDivision;

	/// <summary>
	/// Each division's divisionLevelsList holds the absolute honor threshold of each of its levels.
	/// </summary>
	private List<ApiConnection.Ranks.Data> ranksData;

	private int currentDivision;

	private int currentLevel;

	private int levelMax;

	/// <summary>
	/// Absolute honor total, while currentHonor is honor measured from the current level's
	/// threshold.
	/// </summary>
	private int roughHonor;

	private float honorToNextLevel;

	private float currentHonor;

	private void Awake()
	{
		this.imgDivision = base.GetComponent<Image>();
		// Levels run from 0 to 4 within a division, and divisions from 0 to 4.
		this.levelMax = 4;
	}

	public void Initialization(int rank, int honor, List<ApiConnection.Ranks.Data> rankData)
	{
		// The tens digit is the division and the units digit the level: rank 23 gives division 2
		// and level 3, shown as "4".
		this.currentDivision = rank / 10;
		this.currentLevel = rank % 10;
		this.ranksData = rankData;
		this.roughHonor = honor;
		this.DefineRank();
		this.DisplayRank();
		// ranks must hold a sprite for every division index, 0 to 4.
		this.imgDivision.sprite = this.ranks[this.currentDivision];
		this.level.text = (this.currentLevel + 1).ToString();
	}

	public void AddHonor(int sum)
	{
		this.currentHonor += (float)sum;
		this.roughHonor += sum;
		// A zero honorToNextLevel marks the top rank, which never advances. Only one level is
		// gained per call, even when sum crosses several thresholds.
		if (this.currentHonor > this.honorToNextLevel && this.honorToNextLevel != 0f)
		{
			this.AddRank();
		}
		this.DisplayRank();
	}

	public void SubHonor(int sub)
	{
		this.currentHonor -= (float)sub;
		this.roughHonor -= sub;
		// SubRank keeps division 0 level 0 as the floor.
		if (this.currentHonor < 0f)
		{
			this.SubRank();
		}
		this.DisplayRank();
	}

	public void AddRank()
	{
		// From the last level of divisions 0 to 3, the rank wraps to level 0 of the next division.
		// In division 4 the level stays unchanged.
		if (this.currentLevel == this.levelMax && this.currentDivision < 4)
		{
			this.currentLevel = 0;
			this.currentDivision++;
			this.imgDivision.sprite = this.ranks[this.currentDivision];
			this.MakeJuice(true);
		}
		else if (this.currentLevel == this.levelMax)
		{
			UnityEngine.Debug.Log("Supposed to be handled by 'honorToNextLevel != 0'");
		}
		else
		{
			this.currentLevel++;
		}
		this.level.text = (this.currentLevel + 1).ToString();
		this.MakeJuice(false);
		// Recomputes currentHonor and honorToNextLevel against the new level's thresholds.
		this.DefineRank();
	}

	public void SubRank()
	{
		if (this.currentDivision == 0 && this.currentLevel == 0)
		{
			return;
		}
		// Dropping below level 0 moves to level 4 of the previous division.
		if (this.currentLevel < 1)
		{
			this.currentLevel = 4;
			this.currentDivision--;
			this.imgDivision.sprite = this.ranks[this.currentDivision];
			this.MakeJuice(true);
		}
		else
		{
			this.currentLevel--;
		}
		this.level.text = (this.currentLevel + 1).ToString();
		this.MakeJuice(false);
		this.DefineRank();
	}

	private void DefineRank()
	{
		// With thresholds [0, 100, 250], level 1 and roughHonor 180, currentHonor becomes 80 and
		// honorToNextLevel 150.
		int minHonor = this.ranksData[this.currentDivision].divisionLevelsList[this.currentLevel];
		this.currentHonor = (float)(this.roughHonor - minHonor);
		if (this.ranksData[this.currentDivision].divisionLevelsList.Count > this.currentLevel + 1)
		{
			this.honorToNextLevel = (float)(this.ranksData[this.currentDivision].divisionLevelsList[this.currentLevel + 1] - minHonor);
		}
		else if (this.currentDivision < 4)
		{
			this.honorToNextLevel = (float)(this.ranksData[this.currentDivision + 1].divisionLevelsList[0] - minHonor);
		}
		else
		{
			this.honorToNextLevel = 0f;
		}
	}

	private void DisplayRank()
	{
		this.honor.text = this.currentHonor + " / " + this.honorToNextLevel;
		// The bar is left unchanged when honor exceeds the target or at the top rank. Otherwise
		// its width is the honor fraction times the min–max span: with sizes 20 and 220, 80/150
		// gives 200 × 0.533 ≈ 107.
		if (this.currentHonor <= this.honorToNextLevel && this.honorToNextLevel != 0f)
		{
			float sizeProgress = (float)(this.progressBarMaxSize - this.progressBarMinSize) * (this.currentHonor / this.honorToNextLevel);
			this.honorBar.sizeDelta = new Vector2(sizeProgress, this.honorBar.sizeDelta.y);
		}
	}

	private void MakeJuice(bool isDivision)
	{
	}
}
