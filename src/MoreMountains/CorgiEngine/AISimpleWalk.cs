using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Walks its CorgiController along the ground and turns back at walls. It starts toward the
	/// side the object faces (a positive x scale faces left, as for enemies).
	/// </summary>
	public class AISimpleWalk : MonoBehaviour
	{
		public float Speed = 2f;

		CorgiController controller;
		float direction;

		protected virtual void OnEnable()
		{
			controller = GetComponent<CorgiController>();
			direction = transform.localScale.x > 0 ? -1f : 1f;
		}

		protected virtual void Update()
		{
			if (controller == null)
			{
				return;
			}
			if ((direction < 0 && controller.State.IsCollidingLeft) || (direction > 0 && controller.State.IsCollidingRight))
			{
				direction = -direction;
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}
			controller.SetHorizontalForce(direction * Speed);
		}

		protected virtual void OnDisable()
		{
			if (controller != null)
			{
				controller.SetHorizontalForce(0f);
			}
		}
	}
}
