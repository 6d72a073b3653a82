/*
 * Launches bodies that enter its trigger along its local up axis. OnTriggerEnter2D uses the body
 * that the PhysicController's active mode selects, sets a force on it, optionally moves it to
 * ejectionPoint, and plays an animator trigger, an effect and a sound. A cooldown flag, cleared by
 * a coroutine after cooldown seconds, stops the pad from firing again on the next overlaps.
 */
using UnityEngine;
using System.Collections;
using Renvevo.Level;
using MoreMountains.CorgiEngine;

public class Jumper : MonoBehaviour
{
    public Transform ejectionPoint;

    public float JumpPlatformBoost = 40f;

    public float cooldown = 0.03f;
    private bool isInCoolDown; 

    private Vector2 ejectionForce;

    public virtual void OnTriggerEnter2D(Collider2D collider)
    {
        // Nothing happens in edit mode, during cooldown, or for blocks whose BrickInst.gravity
        // equals 2.
        if (LevelManager.State == LevelManager.LevelState.Edit || (collider.GetComponentInParent<BlockManager>() != null && collider.GetComponentInParent<BlockManager>().BrickInst.gravity == 2) ||isInCoolDown)
        {
			return;            
        }

        // This is the speed needed to rise JumpPlatformBoost units under gravity, v = sqrt(2gh);
        // with the default 40 and gravity 9.81 it is about 28.
        float ejectionSpeed = Mathf.Sqrt(2f * JumpPlatformBoost * Physics2D.gravity.magnitude);
        DynamicBody body = null;

        PhysicController pc = collider.GetComponentInParent<PhysicController>();
        if (pc != null)
        {
            if(pc.ActiveMode == PhysicController.PhysicMode.SIMULATED)
            {
                body = pc.simulatedBody;
            }
            else
            {
                body = pc.physicBody;
            }
        }

        if (body != null)
        {
            Animator anim = GetComponentInChildren<Animator>();
            if (anim != null)
            {
                anim.SetTrigger("bump");
            }

            if(body is SimulatedBody)
            {
                CharacterBehavior c = collider.GetComponent<CharacterBehavior>();
                if (c != null)
                {
                    c.SetCurrentState(CharacterBehavior.CHAR_STATE.JUMP, true);
                }
                ejectionForce = (Vector2)(transform.up * ejectionSpeed);
            }
            else if(body is PhysicBody)
            {
                // PhysicBody gets a much smaller value; with the numbers above, sqrt(28 * 9.81 /
                // 3) is about 9.6.
                ejectionForce = (Vector2)(transform.up * Mathf.Sqrt(ejectionSpeed * Physics2D.gravity.magnitude / 3));
            }

            body.SetForce(ejectionForce, 0.5F, Space.Self);
            if (ejectionPoint != null)
            {
                body.transform.position = ejectionPoint.position; 
            }

            FxCreator.AddFX(gameObject, transform.position, null, "Spore_Bumper", true, 1f);

            SoundManager.Instance.PlaySound(GetComponent<SFXObject>().sfxActivated, transform.localPosition, false);

			// The flag is set only after a body was found, so colliders with no usable body never
			// start the cooldown.
			isInCoolDown = true;
            StartCoroutine(ReActivateJumperDelayed());
        }        
    }

    IEnumerator ReActivateJumperDelayed()
    {
        yield return new WaitForSeconds(cooldown);
        isInCoolDown = false;
    }
}
