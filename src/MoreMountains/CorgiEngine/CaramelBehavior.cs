/*
 * When EnterState receives Die, this spawns a copy of the dieParticleSystems prefab at unit scale
 * at this enemy's position; other states are only logged.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class CaramelBehavior : EnemyBehavior
	{
		[SerializeField] private GameObject dieParticleSystems;
		
		protected override void Start()
		{
			base.Start();
		}

		protected override void EnterState(State state)
		{
			Debug.Log("OKIDOKI _ _ "+state);
			switch(state)
			{
				case State.Die:
					dieAnimation();
					break;
			}
		}
		
		private void dieAnimation()
		{
			Debug.Log("Detroy the poor Caramel");
			GameObject gobj = Instantiate(dieParticleSystems);
			gobj.transform.localScale = Vector3.one;
			gobj.transform.position = transform.position;
		}
		
	}
}
