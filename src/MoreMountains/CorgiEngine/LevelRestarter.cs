/*
 * Reloads the active scene through LoadingSceneManager when a collider tagged Player enters this
 * object's trigger.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine.SceneManagement;

namespace MoreMountains.CorgiEngine
{	
	public class LevelRestarter : MonoBehaviour 
	{
		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			if (collider.tag=="Player")
			{
				LoadingSceneManager.LoadScene (SceneManager.GetActiveScene().name);
			}
		}
	}
}
