using UnityEngine;

namespace MoreMountains.CorgiEngine
{   
    /// <summary>
    /// Holds the controller and behavior parameters to override inside a physics volume.
    /// </summary>
    public class CorgiControllerPhysicsVolume2D : MonoBehaviour
    {	
        /// a reference to the controller parameters you want to override
        public CorgiControllerParameters ControllerParameters;
        /// a reference to the character behavior parameters you want to override
        public CharacterBehaviorParameters BehaviorParameters;
    }
}
