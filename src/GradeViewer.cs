/*
 * Shows an integer grade as a row of stars, one per child of this object, by swapping each star's
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GradeViewer : MonoBehaviour {
    public Sprite activatedSprite;
    public Sprite desactivatedSprite;

    public int grade = 0;
    private List<Image> stars;
    private int nbStars;

    /// <summary>
    /// Child order is star order, and changeGrade indexes this list, so Awake must run first.
    /// </summary>
    private void Awake()
    {
        nbStars = transform.childCount;
        stars = new List<Image>();
        for (int i = 0; i < nbStars; i++)
        {
            stars.Add(transform.GetChild(i).GetComponent<Image>());
        }
    }

    public void changeGrade(int newGrade)
    {
        grade = newGrade;
        // With -1 the sprites stay as they are; otherwise stars 0..grade-1 get the activated
        // sprite and the rest get the deactivated one.
        if (grade != -1)
        {
            for(int i=0;i<grade; i++)
            {
                stars[i].sprite = activatedSprite;
            }
            for (int i = grade; i < nbStars; i++)
            {
                stars[i].sprite = desactivatedSprite;
            }
        }
    }
}
