/*
 * Drives a switch visual from the TogglableEntity on the same object. Each toggle event fires the
 * push trigger, tints the sprite green for on or red for off, and plays the matching sound. After
 * a switch, further toggles are ignored for one second by a flag that a coroutine clears. Start
 * subscribes the handler and OnDestroy unsubscribes it.
 */
using System.Collections;
using Renvevo;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class ButtonBehavior : EnemyBehavior
	{
		public TogglableEntity togglableEntity;
		[SerializeField] private SpriteRenderer buttonSprite;
		private SFXObject SFXObject;
		/// <summary>
		/// Set by SwitchButton and cleared one second later; while it is true, toggle events change
		/// nothing.
		/// </summary>
		private bool hasJustSwitched;

		protected override void Start()
		{
			base.Start();
			togglableEntity = GetComponent<TogglableEntity>();
			togglableEntity.OnToggle += SwitchButton;
			
			SFXObject = GetComponent<SFXObject>();
			// Shows the off look at start, which also starts the one-second lockout.
			SwitchButton(false);
		}

		public override void ResetBehavior()
		{
			base.ResetBehavior();
			if (!togglableEntity) { togglableEntity = GetComponent<TogglableEntity>(); }
			togglableEntity.Reset();
			hasJustSwitched = false;
		}

		private void SwitchButton(bool on)
		{
			if (hasJustSwitched) { return; }

			Animator.SetTrigger("push");
			buttonSprite.color = on ? Color.green : Color.red;
			SoundManager.Instance.PlaySound(on ? SFXObject.sfxActivated : SFXObject.sfxDisabled, transform.localPosition);
			hasJustSwitched = true;
			StartCoroutine(DisableSwitchingMomentarily());
		}

		private IEnumerator DisableSwitchingMomentarily()
		{
			yield return new WaitForSeconds(1f);
			hasJustSwitched = false;
		}

		public void OnDestroy()
		{
			togglableEntity.OnToggle -= SwitchButton;
		}
	}
}
