using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Moves the object back and forth through its path points (offsets from where it starts),
	/// at Speed units per second, while enabled. Disabling puts it back at its start.
	/// </summary>
	public class PathFollow : MonoBehaviour
	{
		public Vector3[] PathElements = { Vector3.zero, Vector3.right * 3f };
		public float Speed = 1f;

		Vector3 origin;
		bool hasOrigin;
		int target, step = 1;

		protected virtual void OnEnable()
		{
			if (!hasOrigin)
			{
				origin = transform.localPosition;
				hasOrigin = true;
			}
			target = 0;
			step = 1;
		}

		protected virtual void Update()
		{
			if (PathElements == null || PathElements.Length < 2)
			{
				return;
			}
			Vector3 goal = origin + PathElements[target];
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, goal, Speed * Time.deltaTime);
			if (transform.localPosition == goal)
			{
				if (target + step < 0 || target + step >= PathElements.Length)
				{
					step = -step;
				}
				target += step;
			}
		}

		protected virtual void OnDisable()
		{
			if (hasOrigin)
			{
				transform.localPosition = origin;
			}
		}
	}
}
