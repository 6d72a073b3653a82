/*
 * Records the button's starting RectTransform size at Start and defines a click "pop" animation
 * coroutine driven by iTween.
 */
using UnityEngine;
using System.Collections;

public class ButtonsManager : MonoBehaviour
{


    public bool particleButton;
    public bool iconButton;
    public bool scalebutton;


    public bool resizeButton;
    public bool canAnimOnClick = false;

    private Vector2 startSize;

    public float maxSize = 1.2f;


    public ButtonsManager()
    {

    }

    private void Start()
    {
		initButton ();

    }

    private void Update()
    {
    }

	private void initButton()
	{
		// This needs a RectTransform on the same object, or GetComponent returns null and reading
		// sizeDelta throws.
		startSize = gameObject.GetComponent<RectTransform> ().sizeDelta;
	}

    public void overHighLight()
    {
    }

    public void exitHighLight()
    {
    }

    public void clickHighLight()
    {
    }
    public void clickOut()
    {
    }


    IEnumerator animClick()
    {
        // The object grows to 1.4 over 0.1 s. After a 0.3 s wait it shrinks back to 1 over 0.15 s
        // with an overshooting ease.
        iTween.ScaleTo(this.gameObject, iTween.Hash("x", 1.4, "y", 1.4, "z", 1.4, "time", .1, "easeType", "easeOutQuad"));
        yield return new WaitForSeconds(.3f);
        iTween.ScaleTo(this.gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "time", .15, "easeType", "easeOutBack"));
        yield return true;
    }

}
