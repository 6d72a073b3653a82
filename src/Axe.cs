/*
 * Plays the rotating axe animation or the standing one, chosen at Start from startAnimated and
 * switchable later through ChangeState.
 */
using UnityEngine;

public class Axe : MonoBehaviour 
{
	public Animation anim;
	public bool startAnimated;

	// Use this for initialization
	void Start () 
	{
		ChangeState(startAnimated);
	}

	public void ChangeState(bool state)
	{
		if(state)
		{
			anim.Play("Axe_Rotate");
		}
		else
		{
			anim.Play("Axe_Stand");
		}
	}
}
