/*
 * ActivationCoroutine logs, then moves the teleported instance's object straight to the other
 * teleporter's position within the same call.
 */
using Renvevo;
using Renvevo.Level;
using UnityEngine;

public class Teleporter: MonoBehaviour
{
    public bool isActivatable;
    public float secondsBeforeActivation = 3f;

    private void OnTriggerStay2D(Collider2D collision)
    {


    }

    public void ActivationCoroutine(LevelObjectInstance otherTeleporter, LevelObjectInstance objectTeleport)
    {
        Debug.Log("TELEPORT");
        objectTeleport.obj.transform.position = otherTeleporter.obj.transform.position;
    }
}
