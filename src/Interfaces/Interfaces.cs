using UnityEngine;

namespace Interfaces
{
	/// Re-armed when play starts (LevelObjectInstance.Enable calls Enable on each one of the object).
	public interface IReinitializable
	{
		void Enable();
	}

	/// Managers started by ManagerEnabler once the user is logged in.
	public interface IInitializable
	{
		void Initialize();
	}

	/// An entity placed in a level: enabled, deleted and switched between edit and play.
	public interface ILevelEntity
	{
		void Enable();
		void Delete(bool fromFill = false);
		void GoToEdit();
		void GoToPlay();
	}

	public interface IReinitializableGameObject
	{
		void ReInitializeGameObject(Transform val_root);
	}

	public interface IDeletable
	{
		void Delete(bool fromFill = false);
	}
}
