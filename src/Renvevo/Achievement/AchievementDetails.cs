/*
 * Shows one achievement at its current level: localized title and description, the reward, the
 * progress toward the level's condition, and a collect button once the condition is met.
 * Collecting advances the achievement and waits for the manager's refresh event to rebuild this
 * entry.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Renvevo.Achievement
{
	public class AchievementDetails : MonoBehaviour
	{
		public Text title;

		public Text description;

		public Text rewardValue;

		public Image rewardImage;

		public Image achievementImage;

		public Slider levelCompletion;

		public Text progression;

		public Image checkImage;

		public Button rewardCollectButton;

		private Renvevo.Achievement.Achievement achievement;

		private AchievementLevel achievementLevel;

		public void Build(Renvevo.Achievement.Achievement achievement)
		{
			this.achievement = achievement;
			// The level index is capped at the last entry, so a fully completed achievement still
			// shows its final level. With three levels and levelUnlocked 3, index 2 is used.
			this.achievementLevel = achievement.level[Mathf.Min(achievement.levelUnlocked, achievement.level.Length - 1)];
			this.title.text = LocalizationManager.GetTermTranslation(this.achievementLevel.title);
			this.description.text = LocalizationManager.GetTermTranslation(this.achievementLevel.description);
			this.rewardValue.text = this.achievementLevel.reward.value.ToString();
			// spriteReward index 2 is used for hard currency and index 1 for soft currency; for
			// any other reward type the image keeps its current sprite.
			if (this.achievementLevel.reward.type == _REWARDS.hardCurrency)
			{
				this.rewardImage.sprite = Singleton<AchievementManager>.Instance.uI.spriteReward[2];
			}
			else if (this.achievementLevel.reward.type == _REWARDS.softCurrency)
			{
				this.rewardImage.sprite = Singleton<AchievementManager>.Instance.uI.spriteReward[1];
			}
			// This index is not capped, so spriteLevel needs an entry for every value
			// levelUnlocked can take, up to level.Length.
			this.achievementImage.sprite = Singleton<AchievementManager>.Instance.uI.spriteLevel[achievement.levelUnlocked];
			this.progression.text = achievement.counter.ToString() + "/" + this.achievementLevel.conditionValue.ToString();
			this.checkImage.sprite = Singleton<AchievementManager>.Instance.uI.spriteReward[0];
			// Once the condition is met, the slider maximum is set to the counter so the bar shows
			// full even when the counter went past the target; for example, counter 12 with target
			// 10 gives 12/12.
			if (achievement.counter >= this.achievementLevel.conditionValue)
			{
				this.rewardCollectButton.gameObject.SetActive(true);
				this.levelCompletion.maxValue = achievement.counter;
				this.levelCompletion.value = achievement.counter;
			}
			else
			{
				this.rewardCollectButton.gameObject.SetActive(false);
				this.levelCompletion.maxValue = achievement.level[Mathf.Min(achievement.levelUnlocked, achievement.level.Length - 1)].conditionValue;
				this.levelCompletion.value = achievement.counter;
			}
			// True only after every level is unlocked; progress and reward are hidden and only the
			// check image stays visible.
			if (achievement.levelUnlocked > achievement.level.Length - 1)
			{
				this.levelCompletion.gameObject.SetActive(false);
				this.rewardCollectButton.gameObject.SetActive(false);
				this.progression.gameObject.SetActive(false);
				this.rewardImage.gameObject.SetActive(false);
				this.rewardValue.gameObject.SetActive(false);
				this.checkImage.gameObject.SetActive(true);
			}
		}

		public void clickRewardCollectButton()
		{
			// UnlockNext is called before the listener is added; the entry is rebuilt when the
			// manager next raises refreshAchievementDetails.
			this.achievement.UnlockNext();
			Singleton<AchievementManager>.Instance.refreshAchievementDetails.AddListener(new UnityEngine.Events.UnityAction(this.CollectReward));
		}

		private void CollectReward()
		{
			this.Build(this.achievement);
			// The listener removes itself, so each collect click rebuilds the entry once.
			Singleton<AchievementManager>.Instance.refreshAchievementDetails.RemoveListener(new UnityEngine.Events.UnityAction(this.CollectReward));
		}
	}
}
