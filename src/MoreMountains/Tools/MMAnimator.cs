using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Animator helpers that tolerate a missing or disabled animator.
	/// </summary>
	public static class MMAnimator
	{
		public static void UpdateAnimatorTrigger(Animator animator, string parameterName)
		{
			if (animator != null && animator.isActiveAndEnabled)
			{
				animator.SetTrigger(parameterName);
			}
		}
	}
}
