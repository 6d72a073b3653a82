/*
 * Spins the object in place around the Z axis, scaled by frame time.
 */
using UnityEngine;

public class AnimStickParticle : MonoBehaviour
{

    public float speedRotation = 100;

    void Update()
    {
        transform.RotateAround(transform.position, Vector3.forward, speedRotation * Time.deltaTime);
    }
}
