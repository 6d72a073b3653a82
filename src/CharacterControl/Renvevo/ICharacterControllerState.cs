using UnityEngine;

namespace CharacterControl.Renvevo
{
	/// A player state as CharacterBehavior drives it: entered, updated, left, fed input and events.
	public interface ICharacterControllerState
	{
		int Identifier { get; }
		int _identifier { get; }
		bool CanEnter();
		bool canGoTo(int id);
		void onInit();
		void onEnter(ICharacterControllerState fromState = null);
		void onExit(ICharacterControllerState toState);
		void onUpdate();
		void onFixedUpdate();
		void TriggerEvent(CharacterEvent pEvent);
		void Flip(bool flipTime = true);
		void SetCollider(GameObject g);
		void LeaveCollider(GameObject g);
		float ApplyHorizontalMove(float value);
		float ApplyVerticalMove(float value);
		void HorizontalMovement();
		void VerticalMovement();
	}
}
