using UnityEngine;
using UnityEngine.SceneManagement;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Add this class on an object and it'll become a PersistentSingleton. If another one already exists, it'll destroy itself.
	/// This is quite handy to showcase objects like title screen characters and the likes, 
	/// They'll show up no matter what scene you launch, won't ever duplicate themselves, and will preserve 
	/// their state (animation, etc) between scenes.
	/// </summary>
	public class PersistentSingleton<T> : MonoBehaviour where T : Component 
	{
		protected static T _instance;

		/// <summary>
		/// Singleton design pattern
		/// </summary>
		/// <value>The instance.</value>
		public static T Instance
		{
			get
			{
				// Unity's overloaded null check also treats a destroyed instance as null, so the
				// instance is looked up again.
				if (_instance == null)
				{
					// Finds a copy already in the scene, even one whose Awake has not run yet; a
					// new object is created only if none exists.
					_instance = FindObjectOfType<T>();
					if (_instance == null)
					{
						_instance = new GameObject().AddComponent<T>();
						Debug.Log("Create PersistentSingleton " + _instance.GetType().Name);
					}
				}
				return _instance;
			}
		}

		public static bool hasInstance()
		{
			return _instance != null;
		}

		/// <summary>
		/// On awake, we check if there's already a copy of the object in the scene. If yes, we destroy it.
		/// </summary>
		protected virtual void Awake()
		{
			// The first copy to wake claims the slot; any later copy destroys its whole
			// GameObject, not just this component.
			if (_instance == null)
			{
				// If I am the first instance, make me the Singleton
				_instance = this as T;
				DontDestroyOnLoad(this.gameObject);
			}		
			else
			{
				// If a Singleton already exists and you find
				// another reference in scene, destroy it!
				if(this != _instance)
					Destroy(this.gameObject);
				else
					DontDestroyOnLoad(this.gameObject);
			}
		}
	}
}
