using System;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// The controller settings a physics volume holds; the same set as the controller's own.
	/// </summary>
	[Serializable]
	public class CorgiControllerParameters : CharacterControl.Renvevo.CorgiControllerParametersV1
	{
	}
}
