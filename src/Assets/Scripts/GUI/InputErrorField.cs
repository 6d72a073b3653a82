/*
 * Keeps a reference to an error marker object for an input field and can destroy it; Start and
 * Update do nothing.
 */
using UnityEngine;

namespace Assets.Scripts.GUI
{
	public class InputErrorField : MonoBehaviour 
	{
		public GameObject errorMarker;

		/* Initialization */
		protected void Start () 
		{
		}

		/* Marker Initialization Setter */
		public void SetErrorMarker(GameObject pErrorG)
		{
			this.errorMarker = pErrorG;
		}

		/* Return the marker */
		public GameObject GetErrorMarker()
		{
			return errorMarker;
		}

		/* Destroy marker */
		public void DestroyMarker()
		{
			if (errorMarker == null)
				return;
			Destroy (errorMarker);
			// Clearing the field after Destroy makes a second DestroyMarker call stop at the null
			// check.
			errorMarker = null;
		}
		
		protected void Update () 
		{
		}
	}
}
