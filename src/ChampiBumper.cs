/*
 * Launches whatever hits the mushroom along the bumper's local up direction. Corgi characters get
 * controller forces and a BouncyBump state, and physics bodies found on the collider's parent get
 * an impulse. Each hit restarts a coroutine that plays the bump animation with a spore effect and
 * then returns to idle.
 */
using UnityEngine;
using System.Collections;
using MoreMountains.CorgiEngine;

public class ChampiBumper : MonoBehaviour 
{
	public Animation anim;
	public float JumpPlatformBoost = 10;

	public virtual void OnCollisionEnter2D(Collision2D collider) 
	{
		CorgiController controller = collider.gameObject.GetComponent<CorgiController>();
		if(controller != null)
		{
			// Stopping first makes a second bump restart the animation, so an older coroutine
			// cannot switch back to idle in the middle of the new bump.
			StopAllCoroutines();
			StartCoroutine(WaitBeforeReplayIdle());
            collider.gameObject.GetComponent<CharacterBehavior>().SetCurrentState(CharacterStates.CharacterConditions.BouncyBump, true);
			
            // sqrt(2·h·g) is the launch speed that reaches height JumpPlatformBoost under the
            // controller's gravity; with 10 and a gravity of 30 it gives about 24.5, split between
            // the axes by transform.up.
            controller.SetVerticalForce(Mathf.Sqrt(2f * JumpPlatformBoost * controller.gravity.magnitude) * transform.up.y, Space.Self);
			controller.SetHorizontalForce(Mathf.Sqrt(2f * JumpPlatformBoost * controller.gravity.magnitude) * transform.up.x, false, Space.Self);
		}

		// Physics bodies are looked up on the collider's parent; objects without a parent are
		// skipped.
		PhysicBody physicBody = collider.transform.parent != null ? collider.transform.parent.GetComponent<PhysicBody>() : null;
		if(physicBody != null)
		{
			StopAllCoroutines();
			StartCoroutine(WaitBeforeReplayIdle());

            // The factor 400 inside the root multiplies the resulting speed by 20 compared with
            // the character case.
            physicBody.AddForce(new Vector2(Mathf.Sqrt(2f * JumpPlatformBoost * Physics2D.gravity.magnitude * 400) * transform.up.x, Mathf.Sqrt(2f * JumpPlatformBoost * Physics2D.gravity.magnitude * 400) * transform.up.y), ForceMode2D.Impulse, false, 0.5f, Space.Self);
		}	
	}

	IEnumerator WaitBeforeReplayIdle()
	{
		float length = anim["Bump"].length;
        FxCreator.AddFX(gameObject, transform.position, null, "Spore_Bumper");
		anim.Play("Bump");
		yield return new WaitForSeconds(length);
		anim.Play("Bumper_Idle");
	}
}
