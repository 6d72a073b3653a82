/*
 * Decides, for each contact a child trigger reports, whether a character is climbing this ladder
 * or leaving it. Children call OnCollideChild and OnExit, and these toggle the BoxCollider2D that
 * Start caches from ladderPlatform, so the platform is solid only when the character leaves the
 * ladder.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// Add this class to a trigger with a box collider 2D (that will define the ladder's area) and your character will be able to climb it.
	/// </summary> 
	public class Ladder : MonoBehaviour
	{
		public GameObject ladderPlatform;
		public GameObject topCollider;

		private BoxCollider2D platformCollider;
		
		void Start()
		{			
			platformCollider = ladderPlatform.GetComponent<BoxCollider2D>();
		}

		protected virtual void OnTriggerStay2D(Collider2D collider)
		{
		}

		public void OnCollideChild(GameObject child, Collider2D collider)
		{
			CharacterBehavior character=collider.GetComponent<CharacterBehavior>(); 
			if (character==null)
				return;

			CorgiController controller=collider.GetComponent<CorgiController>();
			if (controller==null)
				return;

			// The character counts as leaving when the platform is below its bottom, the top
			// trigger reports contact and it is not pressing down; otherwise it stays on the
			// ladder.
			if (ladderPlatform.transform.position.y < controller.BottomPosition.y && topCollider.GetComponent<LadderTop>().isCollide && character.verticalMove >= 0)
			{
				character.OnLeaveLadder(gameObject);
				platformCollider.enabled = true;
			}
			else
			{
				character.OnCollideLadder(gameObject);
				platformCollider.enabled = false;
			}
		}

		public void OnExit(GameObject child, Collider2D collider)
		{
			CharacterBehavior character=collider.GetComponent<CharacterBehavior>(); 
			if (character==null)
				return;
			
			CorgiController controller=collider.GetComponent<CorgiController>();
			if (controller==null)
				return;

			// Leaving the top trigger does not count as leaving the ladder.
			if (child == topCollider)
				return;

			character.OnLeaveLadder(gameObject);
			platformCollider.enabled = true;
		}
	}
}
