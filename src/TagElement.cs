/*
 * Collapses and expands a tag section by animating its content height and the parent's bottom
 * offset while rotating an arrow. switchTagState starts the animation before flipping isOpen, so
 * AnimMask reads the old state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TagElement : MonoBehaviour
{
	public float speedAnimMask;
	public Text tagName;
	public Transform content;
	public bool isOpen;
	public RectTransform arrow;
	public ContentFonction.BlockTag blockTag;

	private Coroutine currentCoroutine;
	/// <summary>
	/// The value -1 means the open height has not been measured; the first switch records the
	/// content height then.
	/// </summary>
	private float openHeight = -1f;

	private void Start()
	{
		isOpen = true;
	}

	public void switchTagState(bool needRefreshLayout)
	{
		// Coroutines cannot start on an inactive object, so the call is ignored then.
		if (!gameObject.activeInHierarchy)
			return;

		if (openHeight == -1f)
		{
			openHeight = content.GetComponent<RectTransform>().rect.height;
		}

		if (currentCoroutine != null)
		{
			// Stopping the running animation lets a new switch reverse direction mid-way.
			StopCoroutine(currentCoroutine);
		}

		if (isOpen)
		{
			iTween.RotateTo(arrow.gameObject, iTween.Hash("z", 45f, "time", 0.2, "easetype", iTween.EaseType.easeInOutCubic));
			// StartCoroutine runs AnimMask up to its first yield right away, so it sees isOpen
			// before the flip below.
			currentCoroutine = StartCoroutine(AnimMask());
		}
		else
		{
			iTween.RotateTo(arrow.gameObject, iTween.Hash("z", -45f, "time", 0.2, "easetype", iTween.EaseType.easeInOutCubic));
			currentCoroutine = StartCoroutine(AnimMask());
		}

		isOpen = !isOpen;

		if (needRefreshLayout)
		{
			GuiEditManager.Instance.updateCodeLayout(null);
		}
	}

	public void desactivateTag(bool needRefreshLayout = true)
	{
		if (isOpen)
		{
			switchTagState(needRefreshLayout);
		}
		// Requires a child named "Header" with a Button and a CanvasGroup; disabled tags show at
		// half opacity.
		transform.Find("Header").GetComponent<Button>().interactable = false;
		transform.Find("Header").GetComponent<CanvasGroup>().alpha = 0.5f;
	}

	public void activateTag(bool needRefreshLayout = true)
	{
		if (!isOpen)
		{
			switchTagState(needRefreshLayout);
		}
		transform.Find("Header").GetComponent<Button>().interactable = true;
		transform.Find("Header").GetComponent<CanvasGroup>().alpha = 1f;
	}

	private IEnumerator AnimMask()
	{
		RectTransform rect = content.GetComponent<RectTransform>();
		RectTransform rectParent = GetComponent<RectTransform>();

		if (isOpen)
		{
			//Fermeture
			content.GetComponent<ContentSizeFitter>().enabled = false;
			// The content shrinks and the parent's bottom edge rises by the same amount each
			// frame, so the section closes at speedAnimMask units per second.
			while (rect.sizeDelta.y > 0f)
			{
				rect.sizeDelta = new Vector2(rect.sizeDelta.x, rect.sizeDelta.y - Time.deltaTime * speedAnimMask);
				rectParent.offsetMin = new Vector2(rectParent.offsetMin.x, rectParent.offsetMin.y + Time.deltaTime * speedAnimMask);
				yield return null;
			}
		}
		else
		{
			//Ouverture
			while (rect.sizeDelta.y < openHeight)
			{
				rect.sizeDelta = new Vector2(rect.sizeDelta.x, rect.sizeDelta.y + Time.deltaTime * speedAnimMask);
				rectParent.offsetMin = new Vector2(rectParent.offsetMin.x, rectParent.offsetMin.y - Time.deltaTime * speedAnimMask);
				yield return null;
			}
			// Snaps to the exact open height, since the last step can overshoot, before the fitter
			// takes control again.
			rect.sizeDelta = new Vector2(rect.sizeDelta.x, openHeight);
			content.GetComponent<ContentSizeFitter>().enabled = true;
		}

		currentCoroutine = null;
		yield return null;
	}
}
