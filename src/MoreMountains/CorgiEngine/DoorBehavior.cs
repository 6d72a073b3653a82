/*
 * Drives a door from the TogglableEntity on the same object. Toggling to open fires the open
 * trigger, switches the BoxCollider2D to its open offset and size, and plays the activated sound.
 * Toggling to closed does the reverse and plays the disabled sound. Start subscribes before
 * calling the base Start, and ResetBehavior returns the collider to its closed shape and resets
 * the toggle.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class DoorBehavior : EnemyBehavior
	{
		public TogglableEntity togglableEntity;
		[SerializeField] protected BoxCollider2D doorColliderBox;
		/// <summary>
		/// Each shape is an offset and size pair, and both values are always assigned together.
		/// </summary>
		[SerializeField] protected Vector2 doorColliderBoxOffset_close;
		[SerializeField] protected Vector2 doorColliderBoxSize_close;
		[SerializeField] protected Vector2 doorColliderBoxOffset_open;
		[SerializeField] protected Vector2 doorColliderBoxSize_open;
		
		protected override void Start()
		{
			togglableEntity = GetComponent<TogglableEntity>();
			togglableEntity.OnToggle += OnToggle;
			base.Start();
		}

		/// <summary>
		/// This is virtual so subclasses can remap the toggle direction; the handler subscribed in
		/// Start goes through any override.
		/// </summary>
		protected virtual void OnToggle(bool opening)
		{
			if (opening)
			{
				OnOpen();
			}
			else
			{
				OnClose();
			}
		}

		public override void ResetBehavior()
		{
			base.ResetBehavior();
			doorColliderBox.offset = doorColliderBoxOffset_close;
			doorColliderBox.size = doorColliderBoxSize_close;
			if (!togglableEntity) { togglableEntity = GetComponent<TogglableEntity>(); }
			togglableEntity.Reset();
		}

		public void OnDestroy()
		{
			togglableEntity.OnToggle -= OnToggle;
		}

		public virtual void OnOpen()
		{
			Animator.SetTrigger("open");
			doorColliderBox.offset = doorColliderBoxOffset_open;
			doorColliderBox.size = doorColliderBoxSize_open;
			SoundManager.Instance.PlaySound(GetComponent<SFXObject>().sfxActivated, transform.localPosition);
		}

		public virtual void OnClose()
		{
			Animator.SetTrigger("close");
			doorColliderBox.offset = doorColliderBoxOffset_close;
			doorColliderBox.size = doorColliderBoxSize_close;
			SoundManager.Instance.PlaySound(GetComponent<SFXObject>().sfxDisabled, transform.localPosition);
		}
	}
}
