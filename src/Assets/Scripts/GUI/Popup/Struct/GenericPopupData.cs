/*
 * Serializable settings that describe one popup: its texts, prefab, type, animation, flags and the
 * callbacks run when it closes or returns a result.
 */
using System;
using UnityEngine.Events;

namespace Assets.Scripts.GUI.Popup.Struct
{
	[Serializable]
	public class GenericPopupData
	{
		public delegate void OnResult(ResultPopup resultInfo);

		public string mainText;

		public string title;

		public string prefabName;

		public PopupType type;

		public PopinAnimType anim;

		public bool hasSpecialAnim;

		public bool isDestroy;

		/// <summary>
		/// Defaults to an empty method, so callers can invoke onClose without a null check when
		/// none was assigned.
		/// </summary>
		public UnityAction onClose = new UnityAction(Assets.Scripts.GUI.Popup.Struct.GenericPopupData.DoNothing);

		/// <summary>
		/// Has no default, so it stays null until a caller assigns a handler.
		/// </summary>
		public GenericPopupData.OnResult onResult;

		public bool closeWhenClickOut = true;

		public bool isPooling = true;

		private static void DoNothing()
		{
		}
	}
}
