/*
 * Pages a ScrollRect's content 200 local units left or right with an eased move. The ScrollRect's
 * own scrolling is disabled during the move. Sounds play on clicks and on enable.
 */
using Renvevo;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

public class HorScrollNav : MonoBehaviour
{
    [Range(0.01f, 10f)]
    public float lerpSpeed = 0.1f;
    public GameObject ScreensContainer;
    public AudioClip sfxDisplay;
    public bool thumbnailInit = false;

    bool _lerp;
    Vector3 _lerp_target;

    void Update()
    {
        // Re-reads the content each frame so the object moved is always the ScrollRect's current
        // content.
        if (ScreensContainer != this.GetComponent<ScrollRect>().content.gameObject)
        {
            ScreensContainer = this.GetComponent<ScrollRect>().content.gameObject;
        }
        if (_lerp)
        {
            // Eases by covering the lerpSpeed fraction of the remaining gap each frame; with 0.1
            // it covers 10% of the gap per frame.
            ScreensContainer.transform.localPosition = Vector3.Lerp(ScreensContainer.transform.localPosition, _lerp_target, lerpSpeed);
            // Within 1 unit the move counts as done and dragging is allowed again; the remaining
            // sub-unit gap is not closed.
            if (Vector3.Distance(ScreensContainer.transform.localPosition, _lerp_target) < 1f)
            {
                _lerp = false;
                this.gameObject.GetComponent<ScrollRect>().enabled = true;
            }
        }
    }

    public void goRight()
    {
        Vector3 currentPos = ScreensContainer.transform.localPosition;
        // The target is relative to where the content is now, so a click during a move pages from
        // the mid-move position.
        _lerp_target = new Vector3(currentPos.x - 200, currentPos.y, currentPos.z);
        _lerp = true;
        // Disabled so drag or inertia does not fight the eased move.
        this.gameObject.GetComponent<ScrollRect>().enabled = false;
        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position, false);
    }

    public void goLeft()
    {
        Vector3 currentPos = ScreensContainer.transform.localPosition;
        _lerp_target = new Vector3(currentPos.x + 200, currentPos.y, currentPos.z);
        _lerp = true;
        this.gameObject.GetComponent<ScrollRect>().enabled = false;
        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position, false);
    }

    public void OnEnable()
    {
        // The display sound plays only when thumbnailInit is set.
        if (thumbnailInit)
        {
            Singleton<SoundManager>.Instance.PlaySound(sfxDisplay, transform.localPosition, false);
        }
    }
}
