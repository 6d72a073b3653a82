/*
 * Destroys its GameObject once the attached particle system is no longer alive.
 */
using UnityEngine;

public class FxDestroyer : MonoBehaviour
{
    ParticleSystem ps;

    void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (ps && !ps.IsAlive())
            Destroy(this.gameObject);
    }
}
