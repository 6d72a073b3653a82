/*
 * Fills a sale panel header: InitContent sets the title and shows or hides the timer container and
 * icon together, and MajTimer writes the given time string as is.
 */
using UnityEngine;
using UnityEngine.UI;

public class SellPartPanel : MonoBehaviour {
    
    public                  Text    title;
    public                  Text    timer;

    public                  GameObject      sellingContainer;

    [SerializeField]
    private                 GameObject      timerContainer;

    public                  GameObject      iconTimer;

    public void InitContent(string pTitle, bool pNeedTimer = false)
    {
        timerContainer.SetActive(pNeedTimer);
        iconTimer.SetActive(pNeedTimer);
        title.text = pTitle;
    }

    public  void    MajTimer(string pNewTime)
    {
        timer.text = pNewTime;
    }

    public  void    ResizeWithContent()
    {
    }
}
