/*
 * Fills a profile row with a level's name, view count, soft-currency count and grade.
 */
using UnityEngine;
using UnityEngine.UI;

using Renvevo.Level;

public class LevelStatProfil : MonoBehaviour
{
    public Text levelName;
    public Text nbView;
    public Text nbSoftCurrency;

    public GradeViewer grade;

    public Image preview;

    public void Init(string levelName, int nbView, int nbSoftCurrency, int grade, LevelData data)
    {
        this.levelName.text = levelName;
		this.nbView.text = nbView.ToString();
		this.nbSoftCurrency.text = nbSoftCurrency.ToString();
        // The grade number is handed straight to the GradeViewer, which does the display.
        this.grade.changeGrade(grade);
    }

    public void LoadImage()
    {
		// Returns at once when a preview sprite is already set.
		if (preview.sprite != null)
			return;

    }
}
