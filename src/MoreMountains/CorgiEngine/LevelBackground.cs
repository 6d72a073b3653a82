using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{	
	[ExecuteInEditMode]
	/// <summary>
	/// Add this script to a level's background so that the background will follow the camera
	/// </summary>
	public class LevelBackground : MonoBehaviour 
	{
		/// The camera controller
		protected CameraController _cameraController;
		/// If this is set to true, follows the camera
		public bool FollowCamera=true;		
		public bool FollowCameraEditMode=true;

		/// <summary>
		/// On enable, we grab the camera controller
		/// </summary>
		protected virtual void OnEnable()
		{
			// The controller is looked up once per enable. If none is found, Update does nothing
			// until this component is enabled again.
			_cameraController=FindObjectOfType<CameraController>();
		}


		protected virtual void Update()
		{
			if (_cameraController==null)		
			{
				return;
			}
            if (FollowCamera)
            {
                // Application.isEditor is also true in play mode inside the editor. So turning off
                // FollowCameraEditMode stops following there too.
                if (!FollowCameraEditMode && (Application.isEditor))
                {
                    return;
                }
				// Z is kept so the background's depth does not change.
				transform.position = new Vector3(_cameraController.transform.position.x, _cameraController.transform.position.y, transform.position.z);
            }
		}
	}
}
