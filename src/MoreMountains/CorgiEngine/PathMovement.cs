using UnityEngine;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// Keeps track of the controller standing in this platform's trigger zone.
	/// </summary>
	public class PathMovement : MonoBehaviour 
	{
		public UnityEngine.Vector3 CurrentSpeed{get; protected set;}		
		protected bool _active;
		protected bool _collidingWithPlayer;
		protected CorgiController controller;
		public UnityEngine.Transform mainParent;

		/// <summary>
		/// Initialization
		/// </summary>
		protected virtual void Start()
		{						
			_active=true;

			// Falls back to this object's own transform when none is assigned.
			if (mainParent == null)
            {
				mainParent = transform;
            }
		}

		public virtual void OnTriggerEnter2D(UnityEngine.Collider2D collider)
        {
			if (collider.GetComponent<CorgiController>() != null)
            {
				// Only the most recent controller to enter is kept.
				controller = collider.GetComponent<CorgiController>();
            }
        }

		public virtual void OnTriggerExit2D(UnityEngine.Collider2D collider)
        {
			// Clears only when the leaving controller is the tracked one, so another controller
			// exiting keeps the current one tracked.
			if ((collider.GetComponent<CorgiController>() != null) && (controller == collider.GetComponent<CorgiController>()))
            {
				controller = null;
            }
        }

		/// <summary>
		/// On disable, we unparent our player if we carry one
		/// </summary>
		void OnDisable()
		{
			// Detaches the tracked controller so it is not left parented to an inactive platform.
			if (controller!=null)
			{
				controller.transform.parent=null;
			}
		}
	}
}
