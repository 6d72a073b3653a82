using UnityEngine;

namespace CharacterControl.Renvevo {
	/// <summary>
	/// Holds the controller and behavior parameters that apply within an area of the level.
	/// </summary>
	public class CorgiControllerPhysicsVolume2DV1 : MonoBehaviour {

		// storage variable for the default ControllerParameters
		public CorgiControllerParametersV1 ControllerParameters;
		// storage variable for the default BehaviorParameters
		public CharacterBehaviorParametersV1 BehaviorParameters;
	}	
}
