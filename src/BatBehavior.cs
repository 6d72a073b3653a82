/*
 * Drives a flying enemy on top of EnemyBehavior. Gravity is switched off at start, and an idle
 * sound is started once the level is in a play state. The state hooks accept only idle, movement
 * and death, and Hit is handled as a one-shot that shows particles and restarts the red flash.
 * Entering the death state starts an endless spin-and-fall coroutine, while Die plays the disabled
 * sound, spawns an explosion and deactivates the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;

using Renvevo.Level;
using Renvevo;

public class BatBehavior : EnemyBehavior
{

	[SerializeField]
	List<ParticleSystem> dieParticleSystems;
	
	[SerializeField]
	List<ParticleSystem> hitParticleSystems;

	[SerializeField]
	List<ParticleSystem> attackParticleSystems;
		
	[SerializeField]
	List<ParticleSystem> flyParticleSystems;

    AudioSource sfxIdle;

	protected override void Start ()
	{
		base.Start ();
		GetComponent<CorgiController>().ActivateGravity(false);
		defaultAnimationState = "Bat_EditPose";
	}
	
	protected override void Update ()
	{
		base.Update();
        if (Renvevo.Level.LevelManager.State == Renvevo.Level.LevelManager.LevelState.Adventure || Renvevo.Level.LevelManager.State == Renvevo.Level.LevelManager.LevelState.Play || Renvevo.Level.LevelManager.State == Renvevo.Level.LevelManager.LevelState.PlayTest)
        {
			// The reference is only set here and never cleared, so the idle sound is requested
			// once per bat.
			if(sfxIdle == null)
			{
                sfxIdle = SoundManager.Instance.PlaySpatializedSound(sfxObject.sfxUpdated, transform.localPosition, sfxObject.minDist, sfxObject.maxDist, false);
            }
		}
	}


	protected override void Die()
	{
        SoundManager.Instance.PlaySound(sfxObject.sfxDisabled, transform.localPosition, false);
        FxCreator.AddFX(this.gameObject, transform.position, null, "ExplosionDeath", true, 1.0f);
        gameObject.SetActive(false);
    }

    protected override void JustBeforeDie ()
	{
	}
	
	public override bool OneShotState (State state)
	{
		base.OneShotState (state);
		// A dead bat refuses further one-shots when deadBlockOtherAnimation is set; this check
		// runs after the base call, so the base handling has already happened.
		if(currentState == State.Die && deadBlockOtherAnimation)
		{
			return false;
		}
		
		switch(state)
		{
			case State.Hit:
                if (hitParticleSystems != null)
                {
                    DisplayParticles(hitParticleSystems);
                }

                // Resetting the countdown to its full length restarts the red flash on every hit,
                // even one that lands mid-flash.
                hitHurtRedFlashTimeRest = hitHurtRedFlashTime;                
                return true;
		}
		return false;
	}
	
	protected override void ExitState (State state)
	{
	}
	
	protected override bool CanEnterState (State state)
	{
		// Only Die, Idle, MoveBackWard and MoveForward are accepted; every other state, including
		// Attack and Hit, gives false.
		bool compute = false;
		switch(state)
		{
		case State.Die:
			compute = true;
			break;
		case State.Idle:
			compute = true;
			break;
		case State.MoveBackWard:
			compute = true;
			break;
		case State.MoveForward:
			compute = true;
			break;
		}
		return compute;
	}
	
	protected override void EnterState (State state)
	{
		switch(state)
		{
		case State.Idle:
			PlayAnimation_Idle();
			break;
		case State.MoveBackWard:
			PlayAnimation_Backward();
			break;
		case State.MoveForward:
			PlayAnimation_MoveForward();
			break;
		case State.Die:
			StartCoroutine(RotateCoroutine());
            break;
		}
	}
	
	public override void ResetBehavior ()
	{
		base.ResetBehavior ();
		// A reset turns the controller back on and locks Rigidbody2D rotation again.
		GetComponent<CorgiController>().enabled = true;
		GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
	}

	IEnumerator RotateCoroutine()
	{
		// The loop never ends on its own: the bat spins at 600 degrees per second and its fall
		// speed grows by 20 units per second each second, so after one second it falls at 20
		// units/s, having dropped about 10 units. It stops only when the coroutine is stopped or
		// the object is deactivated.
		float fallingSpeed = 0;
		while (true)
		{
			transform.localEulerAngles += new Vector3(0, 0, 600 * Time.deltaTime);
			fallingSpeed += 20 * Time.deltaTime;
			transform.position += Vector3.down * Time.deltaTime * fallingSpeed;
			yield return null;
		}
	}
}
