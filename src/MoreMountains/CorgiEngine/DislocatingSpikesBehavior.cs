/*
 * Inverts the door toggle and adds a damage area. A toggle to opening plays the close animation
 * and sound without changing the collider, and a toggle to closing disables the damage area and
 * then runs the base OnOpen. BuildSpikes enables the area and applies the closed collider shape; a
 * reset restores the open shape, disables the area and fires the open trigger.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class DislocatingSpikesBehavior : DoorBehavior
	{
		public GameObject damageArea;

		protected override void OnToggle(bool opening)
		{
			if (opening)
			{
				OnClose();
			}
			else
			{
				damageArea.SetActive(false);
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
			damageArea.SetActive(false);
			Animator.SetTrigger("open");
		}

		public void BuildSpikes()
		{
			damageArea.SetActive(true);
			doorColliderBox.offset = doorColliderBoxOffset_close;
			doorColliderBox.size = doorColliderBoxSize_close;
		}
		
		
	}
}
