/*
 * Drifts a cloud rightwards at a speed fixed once from the parent GraphicLayer's offsetSorting,
 * and wraps it back to x = -20 once it passes x = 150.
 */
using UnityEngine;

public class CloudsMovement : MonoBehaviour 
{
	float speed;
	float maxLevelSize = 150;

	void Start () 
	{
		// Offsets at or below 1 give speed 1/offset and larger ones 12/offset; e.g. 0.5 gives 2
		// and 3 gives 4.
		if(transform.parent.GetComponent<GraphicLayer>().offsetSorting <= 1)
			speed=1f/transform.parent.GetComponent<GraphicLayer>().offsetSorting;
		else
			speed=12f/transform.parent.GetComponent<GraphicLayer>().offsetSorting;
	}
	
	// Update is called once per frame
	void Update () 
	{
		moveCloud();

	}
	
	void moveCloud()
	{
		transform.Translate(Vector3.right*Time.deltaTime*speed);
		if(transform.position.x>maxLevelSize)
		{
			transform.position=new Vector3(-20,transform.position.y,transform.position.z);
		}
	}
}
