/*
 * Holds a hidden destroy flag and an appear speed that defaults to 2; Awake does nothing.
 */
using UnityEngine;

public class ActivBackground : MonoBehaviour 
{
	[HideInInspector]
    public bool haveToBeDestroy;
    public float speedAppear = 2f;
    public ActivBackground() {
	}
#region Unity API
	void Awake () 
	{

	}
#endregion
}
