/*
 * Draws a fractional grade across five images: Start pushes the inspector value through
 * changeGrade, which greys every image and then whitens and fills each image in turn until it
 * reaches one the grade does not exceed.
 */
using UnityEngine;
using UnityEngine.UI;
public class GradeManager : MonoBehaviour
{
    public Image im1;
    public Image im2;
    public Image im3;
    public Image im4;
    public Image im5;

    public Color activatedColor;
    public Color desactivatedColor;

    public float grade;

    // Use this for initialization
    void Start()
    {
        changeGrade(grade);
    }

    /// <summary>
    /// Image n lights when grade &gt; n-1 and gets fill grade-(n-1), which Unity clamps to 0..1.
    /// For 2.5, im1 and im2 are full, im3 is half and im4 and im5 stay grey. A grade of zero or
    /// less leaves all five grey.
    /// </summary>
    public void changeGrade(float newGrade)
    {
        grade = newGrade;
        im1.color = Color.grey;
        im2.color = Color.grey;
        im3.color = Color.grey;
        im4.color = Color.grey;
        im5.color = Color.grey;

        if (grade > 0)
        {
            im1.color = Color.white;
            im1.fillAmount = Mathf.Abs(grade);
        }
        else
        {
            return;
        }
        if (grade > 1)
        {
            im2.color = Color.white;
            im2.fillAmount = Mathf.Abs(grade - 1);
        }
        else
        {
            return;
        }
        if (grade > 2)
        {
            im3.color = Color.white;
            im3.fillAmount = Mathf.Abs(grade - 2);
        }
        else
        {
            return;
        }
        if (grade > 3)
        {
            im4.color = Color.white;
            im4.fillAmount = Mathf.Abs(grade - 3);
        }
        else
        {
            return;
        }
        if (grade > 4)
        {
            im5.color = Color.white;
            im5.fillAmount = Mathf.Abs(grade - 4);
        }
    }
}
