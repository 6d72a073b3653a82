/*
 * Creates copies of spawnObject at this object's position, once immediately and then every spawnT
 * seconds while canSpawn stays true, and also once for each mouse click on the object.
 */
using System.Collections;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject spawnObject;
    public bool canSpawn = true;
    public float spawnT = 2f;
    public float forceSpawn = 100f;
    
    void Start()
    {
       StartCoroutine(SpawnInfinite());
    }

    IEnumerator SpawnInfinite()
    {
        // canSpawn is checked before every spawn, so clearing it stops the loop after the current
        // wait.
        while (canSpawn)
        {
            Spawn();
            yield return new WaitForSeconds(spawnT);
        }
    }
    
    void Spawn()
    {
        GameObject instance = Instantiate(spawnObject);
        
        instance.transform.position = transform.position;
        // The copy sits one unit lower on z than the spawner.
        instance.transform.position -= Vector3.forward;
    }

    void OnMouseDown()
    {
        Spawn();
    }
}
