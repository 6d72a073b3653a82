using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// A singleton kept across scene loads. The newest copy to wake wins: it destroys the older one.
	/// </summary>
	public class PersistentHumbleSingleton<T> : MonoBehaviour where T : Component
	{
		protected static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
					{
						_instance = new GameObject().AddComponent<T>();
					}
				}
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			if (_instance != null && _instance != this)
			{
				Destroy(_instance.gameObject);
			}
			_instance = this as T;
			DontDestroyOnLoad(gameObject);
		}
	}
}
