/*
 * Plays a one-shot pop-up animation on its GameObject and then destroys it. Start grows it from 5%
 * scale while it rises 1.6 units, and each iTween oncomplete callback starts the next step:
 * DoScale2 to DoScale4 squash and stretch it back to unit scale, DoScale5 fades the child sprite
 * while shrinking it and moving it up and left, and DoScale6 destroys the object. Entering edit
 * mode destroys it early.
 */
using UnityEngine;
using Renvevo.Level;

public class EmojiController : MonoBehaviour {
    // Use this for initialization
    void Start () {
        // Paired with the removal in OnDestroy, so the static event keeps no handler for a
        // destroyed object.
        LevelManager.OnEnterEditMode += DestroyMe;
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.one * 0.05F, "time", 0.3, "oncomplete", "DoScale2", "easetype", iTween.EaseType.easeInCubic));
        iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + Vector3.up * 1.6F, "time", 0.45F, "easetype", iTween.EaseType.easeInOutCubic));
    }

    private void OnDestroy()
    {
        LevelManager.OnEnterEditMode -= DestroyMe;
    }

    void DestroyMe() {
        if(gameObject)
            Destroy(gameObject);
    }

    private void DoScale2()
    {
        // iTween finds each oncomplete target by method name on this GameObject, so renaming any
        // DoScale method silently ends the chain at that step.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1.18F, 0.82F, 1F), "time", 0.1F, "oncomplete", "DoScale3"));
    }

    private void DoScale3()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0.86F, 1.1F, 1F), "time", 0.1F, "oncomplete", "DoScale4"));
    }

    private void DoScale4()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1F, 1F, 1F), "time", 0.07F, "oncomplete", "DoScale5"));
    }

    private void DoScale5()
    {
        iTween.ColorTo(gameObject.GetComponentInChildren<SpriteRenderer>().gameObject, iTween.Hash("delay", 0.4F, "color", new Color(1,1,1,0), "time", 0.65F, "easetype", iTween.EaseType.easeInCubic));
        iTween.ScaleTo(gameObject, iTween.Hash("delay", 0.4F, "scale", new Vector3(0.1F, 0.1F, 1F), "time", 0.65F, "easetype", iTween.EaseType.easeInOutExpo, "oncomplete", "DoScale6"));
        iTween.MoveTo(gameObject, iTween.Hash("delay", 0.4F, "position", transform.position + Vector3.up * 1.8F - Vector3.right * 2.2F, "time", 0.65F, "easetype", iTween.EaseType.easeInCubic));
    }

    private void DoScale6()
    {
        Destroy(gameObject);
    }
}
