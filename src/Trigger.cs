/*
 * Tracks the objects inside a 2D trigger and shows its outline graphic only in edit mode, hiding
 * it when play or play-test mode starts, through LevelManager's static events.
 */
using System.Collections.Generic;
using Renvevo.Level;
using UnityEngine;

public class Trigger : MonoBehaviour
{
    public List<GameObject> gameObjectsInTrigger;
    public GameObject gfxGameObject;

    /// <summary>
    /// Subscriptions are removed when this trigger is destroyed.
    /// </summary>
    private void Start()
    {
        // The list is replaced at Start, dropping anything set on the serialized field.
        gameObjectsInTrigger = new List<GameObject>();
        LevelManager.OnEnterPlayMode += HideOutline;
        LevelManager.OnEnterPlayTestMode += HideOutline;
        LevelManager.OnEnterEditMode += ShowOutline;
    }
    private void OnDestroy()
    {
        LevelManager.OnEnterPlayMode -= HideOutline;
        LevelManager.OnEnterPlayTestMode -= HideOutline;
        LevelManager.OnEnterEditMode -= ShowOutline;
    }
    private void HideOutline()
    {
        gfxGameObject.SetActive(false);
    }
    private void ShowOutline()
    {
        gfxGameObject.SetActive(true);
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        // An object with several colliders is added once per collider; each exit removes one
        // occurrence.
        gameObjectsInTrigger.Add(collision.gameObject);
    }
    void OnTriggerExit2D(Collider2D collision)
    {
        gameObjectsInTrigger.Remove(collision.gameObject);
    }
}
