/*
 * Runs a timed shield: Init sets a countdown and spawns or reshows a child effect, and Update
 * removes the effect and this component once the countdown drops below zero.
 */
using UnityEngine;
public class ShieldBehavior : MonoBehaviour 
{
	[SerializeField]
	float duration;

	GameObject effect;

	void Update()
	{
		if (duration < 0) 
		{
			if(effect != null)
				Destroy (effect);
			
			Destroy (this);
		}
		// The check runs before this subtraction, so removal happens one frame after duration goes
		// negative.
		duration -= Time.deltaTime;
	}

	public void Init(float time, bool createEffect)
	{
		duration = time;
		// Calling Init again reuses an existing effect and shows it again even when createEffect
		// is false.
		if (createEffect && effect == null) 
		{
			print ("createEffect");
			var prefab		= Resources.Load<GameObject> ("Build/Prefab/LOGIC/ShieldRuntime");
			effect 			= Instantiate (prefab, transform);
			effect.transform.localPosition = Vector3.zero;
		} 
		else if(effect != null)
		{
			effect.SetActive (true);
		}
	}

	public void StopEffect()
	{
		effect.SetActive (false);
	}

	public void FeedBack(GameObject instigator)
	{
		print ("ShieldBehavior block damage!");
	}

	public void OnDestroy()
	{
		if(effect != null)
			Destroy(effect);

		Destroy (this);
	}
}
