/*
 * A platform that falls some time after a character touches it. A trigger contact from an object
 * that has both a CorgiController and a CharacterBehavior starts the shaking and a looping sound.
 * While shaking, Update sways the sprite with a sine and FixedUpdate counts timeBeforeFall down.
 * When the count ends it stops the BlockManager, enables brick gravity, sets GravityScale to 1 and
 * plays the activation sound. ResetBehavior puts the flags back to originalValue and reloads the
 * timer.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class PlatformUnstableBehavior : LevelObjectBehavior
	{
		public bool originalValue;

		private bool hasFall = false;

		public float timeBeforeFall = 0.5f;

		private float _timeBeforeFall;

		public bool shaking = false;

		public float deltaPosition = 2f;

		public float speed = 2;

		public Transform spriteTransform;

		Vector3 startPosition;

		AudioSource sfxUpdatedSource;

		void Start(){
			startPosition = spriteTransform.localPosition;
			_timeBeforeFall = timeBeforeFall;
		}
			

		void FixedUpdate(){
			if (shaking) {
				// The timer must drop below zero, so even a timeBeforeFall of 0 waits one more
				// step.
				if (_timeBeforeFall < 0) {
					if (sfxUpdatedSource != null)
						Destroy(sfxUpdatedSource.gameObject);
					
					GetComponent<BlockManager>().StopExecute(false);
					GetComponent<BlockManager> ().BrickInst.AddGravity (true);
					GetComponent<CorgiController> ().GravityScale = 1f;
					hasFall = true;
					shaking = false;
					Renvevo.Singleton<SoundManager>.Instance.PlaySound(sfxObject.sfxActivated, transform.localPosition, false);
				} else {
					_timeBeforeFall -= Time.deltaTime;
				}
			}
		}

		void Update(){
			if (shaking) {
				Vector3 movePosition = startPosition;
				// The sprite swings deltaPosition*sin(time*speed) around its start. The defaults
				// give ±2 units with a period of 2π/2 ≈ 3.1 s.
				movePosition.x += deltaPosition * Mathf.Sin (Time.time * speed);
				spriteTransform.localPosition = movePosition;
			}
		}

		void OnExtraTriggerTriggerEnter2D(Collider2D collider)
		{
			// A fallen platform ignores later contacts, so shaking and its sound are not
			// restarted.
			if (hasFall)
				return; // If it falls, there is no need to detect

			
			CorgiController controller = collider.GetComponent<CorgiController>();
			CharacterBehavior character = collider.GetComponent<CharacterBehavior>();
			if(controller == null || character == null){
				return;
			}

			// shaking!
			shaking = true;
			sfxUpdatedSource = Renvevo.Singleton<SoundManager>.Instance.PlaySound(sfxObject.sfxUpdated, transform.position, false);
		}

		public override void ResetBehavior () {
			base.ResetBehavior ();

			if (sfxUpdatedSource != null)
				Destroy(sfxUpdatedSource.gameObject);

			// reset variables
			hasFall = originalValue;
			// hasFall, shaking and the brick's gravity all take the single originalValue flag.
			shaking = originalValue;
			_timeBeforeFall = timeBeforeFall;

			// reset block gravity
			GetComponent<BlockManager> ().BrickInst.AddGravity (originalValue);
		}
	}
}
