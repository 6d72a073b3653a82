namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Add this script to an object and it'll assign it a random sprite from its collection at start.
	/// </summary>
	[UnityEngine.RequireComponent(typeof(UnityEngine.SpriteRenderer))]
	public class RandomSprite : UnityEngine.MonoBehaviour 
	{
		/// a collection of sprites
		public UnityEngine.Sprite[] SpriteCollection;

		/// <summary>
		/// Selects a random sprite at start
		/// </summary>
		protected virtual void Start()
		{
			// The integer Range excludes its maximum, so the index runs from 0 to Length-1; an
			// empty collection throws.
			GetComponent<UnityEngine.SpriteRenderer>().sprite=SpriteCollection[UnityEngine.Random.Range(0,SpriteCollection.Length)];			
		}
	}
}
