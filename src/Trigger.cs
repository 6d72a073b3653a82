using System.Collections.Generic;
using Renvevo.Level;
using UnityEngine;

public class Trigger : MonoBehaviour
{
    public List<GameObject> gameObjectsInTrigger;
    public GameObject gfxGameObject;

    /// <summary>
    /// Subscriptions are never removed, so the handlers still fire after this trigger is destroyed.
    /// </summary>
    private void Start()
    {
        gameObjectsInTrigger = new List<GameObject>();
        // The outline is hidden while playing or play-testing and shown only in the editor.
        LevelManager.OnEnterPlayMode += () =>
        {
            gfxGameObject.SetActive(false);
        };
        LevelManager.OnEnterPlayTestMode += () =>
        {
            gfxGameObject.SetActive(false);
        };
        LevelManager.OnEnterEditMode += () =>
        {
            gfxGameObject.SetActive(true);
        };
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        // Entries are kept per collider event, so an object with two colliders appears twice and
        // leaves once per exit.
        gameObjectsInTrigger.Add(collision.gameObject);
    }
    void OnTriggerExit2D(Collider2D collision)
    {
        gameObjectsInTrigger.Remove(collision.gameObject);
    }
}
