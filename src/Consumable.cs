/*
 * Hides this object when a collider carrying a CharacterBehavior enters its trigger. It first
 * spawns the optional disappearance effect at its position, then hides either at once or after
 * DelayBeforeDisappearance seconds through a coroutine. onPlayerRespawnInThisCheckpoint
 * reactivates it.
 */
using UnityEngine;
using System.Collections;
using Renvevo;

public class Consumable : MonoBehaviour {
	public float DelayBeforeDisappearance;
	public GameObject disapearEffect;
	
	public virtual void OnTriggerEnter2D(Collider2D collider)
	{
			// if what's colliding with the coin ain't a characterBehavior, do nothing
			MoreMountains.CorgiEngine.CharacterBehavior character=collider.GetComponent<MoreMountains.CorgiEngine.CharacterBehavior>();
			if (character==null)
			{
				return;
			}

			if(disapearEffect != null)
            {
				GameObject effect = GameObject.Instantiate(disapearEffect);
				effect.transform.position = transform.position;
				effect.transform.localScale = Vector3.one;
			}
			// Only an exact zero hides it immediately; any other value, negative included, goes
			// through WaitForSeconds.
			if (DelayBeforeDisappearance==0f)
			{
				// we make it disappear
				this.gameObject.SetActive(false);
			}
			else
			{
				StartCoroutine(DisappearAfterDelay());
			}
	}

	public IEnumerator DisappearAfterDelay()
	{
		yield return new WaitForSeconds(DelayBeforeDisappearance);
		// we make it disappear
		this.gameObject.SetActive(false);
	}
	
	public virtual void onPlayerRespawnInThisCheckpoint(MoreMountains.CorgiEngine.CheckPoint checkpoint, MoreMountains.CorgiEngine.CharacterBehavior player)
	{
		this.gameObject.SetActive(true);
	}
}
