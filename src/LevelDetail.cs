/*
 * Fills one level entry from a LevelData: its play count, its name and a five-star popularity
 * rating drawn from two sprites.
 */
using Renvevo.Level;
using UnityEngine;
using UnityEngine.UI;

public class LevelDetail : MonoBehaviour
{
	[Header("Prefabs")]
	public Sprite fullstar;

	public Sprite emptystar;

	private const int NB_STARS = 5;

	public Text nbOthersPlays;

	public Text levelName;

	public GameObject starsContent;

	public void Build(LevelData data)
	{
		this.nbOthersPlays.text = data.playsCount.ToString();
		this.levelName.text = data.name;
		// starsContent needs at least NB_STARS children, since GetChild is called for each index
		// from 0 to 4.
		for (int i = 0; i < NB_STARS; i++)
		{
			float nbPopularity = Mathf.FloorToInt(data.popularity);
			Transform star = this.starsContent.transform.GetChild(i);
			if (star == null)
			{
				Debug.LogError("Mauvais nombre d'étoiles dans le LevelDetail", this);
			}
			// Floored popularity sets how many stars are full: popularity 3.7 floors to 3, so
			// stars 0 to 2 get fullstar and stars 3 and 4 get emptystar.
			if (nbPopularity > i)
			{
				star.GetComponent<Image>().sprite = this.fullstar;
			}
			else
			{
				star.GetComponent<Image>().sprite = this.emptystar;
			}
		}
	}
}
