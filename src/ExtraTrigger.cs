/*
 * Forwards each 2D trigger entry on this collider as an OnExtraTriggerTriggerEnter2D message to a
 * target transform, which defaults to the parent and otherwise to this object.
 */
using UnityEngine;

public class ExtraTrigger : MonoBehaviour
{
	[SerializeField] private Transform targetTransform;

	private void Start()
	{
		if (targetTransform == null)
		{
			targetTransform = transform.parent;
		}

		if (targetTransform == null)
		{
			targetTransform = transform;
		}
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		targetTransform.SendMessage("OnExtraTriggerTriggerEnter2D", collider);
	}
}
