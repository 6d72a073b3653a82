/*
 * Inverts the door toggle: a toggle to opening plays the close animation and sound without
 * touching the collider, and a toggle to closing runs the base OnOpen. The collider takes its
 * closed shape only in BuildPlatform, and a reset restores the open shape and fires the open
 * trigger.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class DislocatingPlatformBehavior : DoorBehavior
	{
		
		protected override void OnToggle(bool opening)
		{
			if (opening)
			{
				OnClose();
			}
			else
			{
				OnOpen();
			}
		}

		
		
		public override void OnClose()
		{
			Animator.SetTrigger("close");
			SoundManager.Instance.PlaySound(GetComponent<SFXObject>().sfxDisabled, transform.localPosition);
		}
		public override void ResetBehavior()
		{
			base.ResetBehavior();
			doorColliderBox.offset = doorColliderBoxOffset_open;
			doorColliderBox.size = doorColliderBoxSize_open;
			Animator.SetTrigger("open");
		}

		public void BuildPlatform()
		{
			doorColliderBox.offset = doorColliderBoxOffset_close;
			doorColliderBox.size = doorColliderBoxSize_close;
		}
		


	}
}
