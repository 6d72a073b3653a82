/*
 * When an object tagged "Player" enters this trigger, plays the ParticleSystem on each direct
 * child and this object's own Animation. The Animation is played from inside the child loop, so
 * with no children nothing plays.
 */
using UnityEngine;

public class ActivAnim : MonoBehaviour 
{
	public ActivAnim() {
	}

#region Unity API
	void OnTriggerEnter2D(Collider2D col)
	{
		if(col.gameObject.tag=="Player")
		{
			for(int i=0; i < transform.childCount; i++)
			{

				if(transform.GetChild(i).GetComponent<ParticleSystem>() != null)
				{
					transform.GetChild(i).GetComponent<ParticleSystem>().Play();
				}
				if(transform.GetComponent<Animation>() != null)
				{
					transform.GetComponent<Animation>().Play();
				}
			}
		}
	}
#endregion
}
