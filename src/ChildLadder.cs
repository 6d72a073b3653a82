using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Relays trigger contacts from a ladder part to the Ladder on parentController.
/// </summary>
public class ChildLadder : MonoBehaviour {

    public Transform parentController;

    /// <summary>
    /// While a character stays in the trigger, we notify the parent ladder.
    /// </summary>
    /// <param name="collider">Collider.</param>
    protected virtual void OnTriggerStay2D(Collider2D collider)
    {
        // if the object colliding with us is not a CorgiController, we do nothing and exit
        CharacterBehavior behavior = collider.GetComponent<CharacterBehavior>();
        if (behavior == null)
        {
            return;
        }
        CorgiController _controller = collider.GetComponent<CorgiController>();
        if (_controller == null)
        {
            return;
        }
        if (parentController != null)
        {
            // Stay is relayed each physics step while overlapping, so OnCollideChild runs
            // repeatedly, not once.
            parentController.gameObject.GetComponent<Ladder>().OnCollideChild(this.gameObject,collider);
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D collider)
    {
        // if the object colliding with us is not a CorgiController, we do nothing and exit
        CharacterBehavior behavior = collider.GetComponent<CharacterBehavior>();
        if (behavior == null)
        {
            return;
        }
        CorgiController _controller = collider.GetComponent<CorgiController>();
        if (_controller == null)
        {
            return;
        }
        if (parentController != null)
        {
            // Enter goes to the same handler as Stay, so the ladder cannot tell first contact from
            // a continued one.
            parentController.gameObject.GetComponent<Ladder>().OnCollideChild(this.gameObject, collider);
        }
    }

    /// <summary>
    /// When the character exits the trigger, we notify the parent ladder.
    /// </summary>
    /// <param name="collider">Collider.</param>
    protected virtual void OnTriggerExit2D(Collider2D collider)
    {
        // if the object colliding with us is not a CorgiController, we do nothing and exit
        CharacterBehavior behavior = collider.GetComponent<CharacterBehavior>();
        if (behavior == null)
        {
            return;
        }
        CorgiController _controller = collider.GetComponent<CorgiController>();
        if (_controller == null)
        {
            return;
        }
        // A null parentController makes the part inert; a parent without Ladder throws here.
        if (parentController != null)
        {
            parentController.gameObject.GetComponent<Ladder>().OnExit(this.gameObject,collider);
        }
    }





}
