/*
 * Turns this trigger into a grip zone that holds a character in place. Only colliders carrying
 * both CharacterBehavior and CorgiController are handled. Entering sets the Gripping flag, and
 * exiting clears it. While the flag is set, each stay callback moves the controller onto this
 * object's position.
 */
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Add this script to an object with a trigger 2D collider and it'll become a grip zone
	/// </summary>
	public class Grip : UnityEngine.MonoBehaviour
	{
		protected virtual void OnTriggerEnter2D(UnityEngine.Collider2D collider)
		{
			CharacterBehavior c=collider.GetComponent<CharacterBehavior>();
			if (c==null)
			{
				return;
			}

			CorgiController controller=collider.GetComponent<CorgiController>();
			if (controller==null)
			{
				return;
			}	
			c.BehaviorState.Gripping=true;
		}

		protected virtual void OnTriggerStay2D(UnityEngine.Collider2D collider)
		{
			CharacterBehavior c=collider.GetComponent<CharacterBehavior>();
			if (c==null)
			{
				return;
			}

			CorgiController controller=collider.GetComponent<CorgiController>();
			if (controller==null)
			{
				return;
			}
			if(c.BehaviorState.Gripping==true)
			{
				// Snapping to this object's position on every stay call keeps the character pinned
				// here as long as Gripping stays true.
				controller.transform.position=transform.position;
			}		
		}

		protected virtual void OnTriggerExit2D(UnityEngine.Collider2D collider)
		{
			CharacterBehavior c=collider.GetComponent<CharacterBehavior>();
			if (c==null)
			{
				return;
			}
			CorgiController controller=collider.GetComponent<CorgiController>();
			if (controller==null)
			{
				return;
			}	
			c.BehaviorState.Gripping=false;		
		}
	}
}
