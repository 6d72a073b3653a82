/*
 * Achievements popup. It creates one AchievementDetails entry for each achievement whose condition
 * is not NONE, and shows how many levels are unlocked out of the total number of levels. The count
 * is also refreshed whenever the manager raises refreshAchievementDetails.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Renvevo.Achievement
{
	public class AchievementsPanel : MonoBehaviour
	{
		public GameObject AchievementDetailsPrefab;

		public GameObject content;

		public OpenAndClosePopupManager manager;

		public Text achievementsProgression;

		private int achievementCount;

		private int achievementTotalCount;

		public void BuildPopup()
		{
			// Destroys the entries from the previous open, last child first, before new ones are
			// created.
			for (int i = content.transform.childCount - 1; i >= 0; i--)
			{
				if (content.transform.GetChild(i) != null)
				{
					GameObject.Destroy(content.transform.GetChild(i).gameObject);
				}
			}
			Renvevo.Achievement.Achievement[] achievements = Singleton<AchievementManager>.Instance.achievement;
			for (int j = 0; j < achievements.Length; j++)
			{
				// Achievements with condition NONE are skipped here and in updateCount, so the
				// list and the counter cover the same set.
				if (achievements[j].condition != _ACHIEVEMENTS.NONE)
				{
					GameObject achievementDetails = GameObject.Instantiate<GameObject>(this.AchievementDetailsPrefab, content.transform);
					achievementDetails.GetComponent<AchievementDetails>().Build(achievements[j]);
				}
			}
			this.updateCount();
		}

		public void OpenPopup()
		{
			this.BuildPopup();
			this.manager.SetModeVisible();
			// The previous updateCount listener is removed so each open keeps a single one.
			Singleton<AchievementManager>.Instance.refreshAchievementDetails.RemoveListener(new UnityEngine.Events.UnityAction(this.updateCount));
			Singleton<AchievementManager>.Instance.refreshAchievementDetails.AddListener(new UnityEngine.Events.UnityAction(this.updateCount));
			AnalyticsCustom.sendEvent("Achievement", "AchievementOpenPopup", string.Empty, -1, null);
		}

		public void ClosePopup()
		{
			this.manager.SetModeHide();
		}

		private void OnDestroy()
		{
			// Detaches updateCount so the manager's event does not call into a destroyed panel.
			Singleton<AchievementManager>.Instance.refreshAchievementDetails.RemoveListener(new UnityEngine.Events.UnityAction(this.updateCount));
		}

		/// <summary>
		/// Counts levels, not achievements. Two listed achievements with three levels each and
		/// levelUnlocked 1 and 3 display "4/6".
		/// </summary>
		public void updateCount()
		{
			Renvevo.Achievement.Achievement[] achievements = Singleton<AchievementManager>.Instance.achievement;
			this.achievementTotalCount = 0;
			for (int i = 0; i < achievements.Length; i++)
			{
				if (achievements[i].condition != _ACHIEVEMENTS.NONE)
				{
					this.achievementTotalCount += achievements[i].level.Length;
				}
			}
			this.achievementCount = 0;
			for (int j = 0; j < achievements.Length; j++)
			{
				if (achievements[j].condition != _ACHIEVEMENTS.NONE)
				{
					this.achievementCount += achievements[j].levelUnlocked;
				}
			}
			this.achievementsProgression.text = this.achievementCount.ToString() + "/" + this.achievementTotalCount.ToString();
		}
	}
}
