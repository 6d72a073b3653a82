/*
 * Base for interactive level objects. Awake caches the SFXObject whose clips subclasses play.
 * ResetBehavior cancels pending Invoke calls and running coroutines, and subclasses then restore
 * their own state after calling it.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class LevelObjectBehavior : MonoBehaviour {
		protected SFXObject sfxObject;
		public bool hasBlockProg_Attack = true;
		public bool hasBlockProg_Shoot = true;
		public bool hasBlockProg_Jump = true;
		public bool hasBlockProg_Move = true;
		public float jumpPower = 20f;

		protected virtual void Awake () {
			sfxObject = GetComponent<SFXObject> ();
		}

		public virtual void ResetBehavior () {
			CancelInvoke ();
			StopAllCoroutines ();
		}
	}
}
