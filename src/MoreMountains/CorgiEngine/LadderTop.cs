using UnityEngine;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// Add this class to the trigger at the top of a ladder to know whether a character is touching it.
	/// </summary> 
	public class LadderTop : MonoBehaviour
	{
		/// <summary>
		/// Starts true, so the top counts as touched until the first exit.
		/// </summary>
		public bool isCollide = true;

		protected virtual void OnTriggerStay2D(Collider2D collider)
		{
			CharacterBehavior character=collider.GetComponent<CharacterBehavior>(); 
			if (character==null)
				return;
			
			CorgiController controller=collider.GetComponent<CorgiController>();
			if (controller==null)
				return;

			isCollide = true;
		}

		protected virtual void OnTriggerExit2D(Collider2D collider)
		{
			// Cleared on any collider's exit, while Stay only sets it for characters that have a
			// CorgiController.
			isCollide = false;
		}
	}
}
