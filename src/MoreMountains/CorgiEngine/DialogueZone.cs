using System.Collections;
using Renvevo;
using Renvevo.Level;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Holds a helper's lines. StartDialogue shows them one after another in the level's dialog
	/// bubble (LevelManager.DrawDialog), each once the previous one is done; empty lines are skipped.
	/// </summary>
	public class DialogueZone : MonoBehaviour
	{
		public string[] Dialogue;
		/// Seconds a line stays up after it is written.
		public float MessageDuration = 3f;

		Coroutine playing;

		public void StartDialogue()
		{
			if (playing != null)
			{
				StopCoroutine(playing);
			}
			playing = StartCoroutine(PlayDialogue());
		}

		IEnumerator PlayDialogue()
		{
			LevelManager levelManager = Singleton<LevelManager>.Instance;
			foreach (string line in Dialogue ?? new string[0])
			{
				if (string.IsNullOrEmpty(line))
				{
					continue;
				}
				levelManager.DrawDialog(line, MessageDuration, Vector3.zero);
				yield return null;
				while (!levelManager.DoneDrawText)
				{
					yield return null;
				}
			}
			playing = null;
		}
	}
}
