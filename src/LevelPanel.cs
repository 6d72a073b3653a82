/*
 * Lists the user's levels in a popup. It fills a content container with one LevelDetail per
 * LevelData, first from the data already loaded and again once Main.LoadIsland calls back, and
 * shows or hides the popup through an OpenAndClosePopupManager.
 */
using System;
using System.Collections.Generic;
using Renvevo;
using Renvevo.Level;
using UnityEngine;
using UnityEngine.UI;

public class LevelPanel : MonoBehaviour
{
	public GameObject levelPrefab;

	public GameObject content;

	public OpenAndClosePopupManager manager;

	/// <summary>
	/// The data argument is ignored; the list is always rebuilt from Main.UserData.levelData.
	/// </summary>
	private void BuildPopup(object data)
	{
		// Clears earlier entries from the last child to the first, so the rebuilt list never shows
		// stale or doubled rows.
		for (int i = this.content.transform.childCount - 1; i >= 0; i--)
		{
			if (this.content.transform.GetChild(i) != null)
			{
				UnityEngine.Object.Destroy(this.content.transform.GetChild(i).gameObject);
			}
		}
		List<LevelData> levels = Main.UserData.levelData;
		for (int j = 0; j < levels.Count; j++)
		{
			GameObject newLevel = UnityEngine.Object.Instantiate<GameObject>(this.levelPrefab, this.content.transform);
			newLevel.GetComponent<LevelDetail>().Build(levels[j]);
		}
	}

	public void OpenPopup()
	{
		// Builds from the current data at once, so the popup has content before the island load
		// finishes.
		this.BuildPopup(true);
		this.manager.SetModeVisible();
		// BuildPopup is passed as the callback, so the list is rebuilt again with the data the
		// load returns.
		Main.LoadIsland(new Main.Callback(this.BuildPopup));
	}

	public void QuitPopup()
	{
		this.manager.SetModeHide();
	}
}
