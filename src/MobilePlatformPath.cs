/*
 * Moves a Rigidbody2D back and forth forever by giving it a right impulse, waiting delay seconds,
 * then an equal left impulse, and repeating for as long as the coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class MobilePlatformPath : MonoBehaviour
{
    public float delay = 2f;
    public float force = 10f; 

    void Start()
    {
        StartCoroutine(Path());
    }

    IEnumerator Path()
    {
        while (true)
        {
            GetComponent<Rigidbody2D>().AddForce(Vector2.right * force, ForceMode2D.Impulse);
            yield return new WaitForSeconds(delay);
            // An equal and opposite impulse cancels the first one's momentum when no other forces
            // act.
            GetComponent<Rigidbody2D>().AddForce(Vector2.left * force, ForceMode2D.Impulse);
            yield return new WaitForSeconds(delay);
        }

    }
}
