/*
 * Each frame, copies mainObject's local scale onto this object when they differ and it has a
 * ParticleSystem.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class FeedBackPosition : MonoBehaviour {

    public GameObject mainObject;
    void Update() {
        if (mainObject.transform.localScale != this.transform.localScale && GetComponent<ParticleSystem>() != null)
        {
            this.transform.localScale = mainObject.transform.localScale;
        }
    }
}
