/*
 * Each frame lowers the local Z angle by speed degrees per second, spinning the object.
 */
using UnityEngine;

public class RotateEffect : MonoBehaviour {

	public float speed ;
	void Update () {
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z - Time.deltaTime * speed);
	}
}
