using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// The play camera: follows the player's camera pivot (or the player) in LateUpdate, and
	/// publishes its view size for the edit camera and the display optimizations.
	/// </summary>
	public class CameraController : MonoBehaviour
	{
		/// Distance from the camera to the level plane.
		public float ZoomDistance = 10f;
		public Vector2 Offset = new Vector2(0f, 1f);
		public float FollowSpeed = 5f;
		/// Whether far objects may pause their animators (DisplayOptimizations).
		public bool clipping = true;
		/// Margin added to the half screen diagonal before an object counts as out of view.
		public float globalDistanceClipping = 2f;

		/// Half the visible height of the level plane, as an orthographic size.
		[HideInInspector] public float currentZoom;
		[HideInInspector] public Vector3 lastPos;
		/// Half the visible diagonal of the level plane.
		[HideInInspector] public float hypothenuseHalfScreen;

		Camera cam;
		bool transition;
		float transitionTime, transitionDuration;
		AnimationCurve transitionCurve;
		Vector3 transitionStart;

		/// <summary>
		/// Starts following the player: eased along the curve over duration seconds when
		/// transition is set, at once otherwise.
		/// </summary>
		public void Initialize(bool transition, float duration, AnimationCurve curve)
		{
			this.transition = transition && duration > 0f;
			transitionTime = 0f;
			transitionDuration = duration;
			transitionCurve = curve;
			transitionStart = transform.position;
			if (!this.transition && Target() != null)
			{
				transform.position = Goal(Target());
			}
		}

		protected virtual void LateUpdate()
		{
			Transform target = Target();
			if (target != null)
			{
				Vector3 goal = Goal(target);
				if (transition)
				{
					transitionTime += Time.deltaTime;
					float t = Mathf.Clamp01(transitionTime / transitionDuration);
					transform.position = Vector3.Lerp(transitionStart, goal, transitionCurve != null ? transitionCurve.Evaluate(t) : t);
					transition = t < 1f;
				}
				else
				{
					transform.position = Vector3.Lerp(transform.position, goal, Mathf.Clamp01(FollowSpeed * Time.deltaTime));
				}
			}
			lastPos = transform.position;
			UpdateViewSize();
		}

		static Transform Target()
		{
			CharacterBehavior player = GameManager.Player;
			if (player == null)
			{
				return null;
			}
			return player.pivotPoint != null ? player.pivotPoint : player.transform;
		}

		Vector3 Goal(Transform target)
		{
			return new Vector3(target.position.x + Offset.x, target.position.y + Offset.y, target.position.z - ZoomDistance);
		}

		void UpdateViewSize()
		{
			if (cam == null)
			{
				cam = GetComponent<Camera>();
				if (cam == null)
				{
					return;
				}
			}
			float halfHeight = cam.orthographic ? cam.orthographicSize : Mathf.Abs(transform.position.z) * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
			currentZoom = halfHeight;
			hypothenuseHalfScreen = halfHeight * Mathf.Sqrt(1f + cam.aspect * cam.aspect);
		}
	}
}
