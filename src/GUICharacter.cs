/*
 * Singleton component that holds a private reference to a main-menu AppearenceSwitcher.
 */
using Renvevo;

public class GUICharacter : Singleton<GUICharacter>
{
	private AppearenceSwitcher mainMenuCharacter;
}
