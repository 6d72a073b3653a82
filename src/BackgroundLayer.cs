/*
 * On Start, sets this sprite's sorting order to its parent sprite's order plus nbLayerToAdd, if
 * this object has a SpriteRenderer.
 */
using UnityEngine;

public class BackgroundLayer : MonoBehaviour 
{
	public int nbLayerToAdd;
	void Start () 
	{
		if(GetComponent<SpriteRenderer>() != null)
		{
			GetComponent<SpriteRenderer>().sortingOrder = transform.parent.GetComponent<SpriteRenderer>().sortingOrder + nbLayerToAdd;
		}
	}
	
}
