/*
 * Fills one daily quest row from a Quest: the completion percent is scaled to the slider's 0-1
 * range (45 becomes 0.45), and the label reads current over goal, as in "3 / 5".
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestUI : MonoBehaviour {

    public Text questTitle;
    public Slider sliderQuest;
    public Text numberText;
    public GameObject btnRefresh;

    public void Init(Quest dailyQuest)
    {
        sliderQuest.value = dailyQuest.GetCompletionPercent() / 100f;
        questTitle.text = dailyQuest.displayName;
        numberText.text = dailyQuest.currentGoalNumber + " / " + dailyQuest.goalNumber;
    }

	public void OnClickRefreshQuest(int index)
    {

    }
}
