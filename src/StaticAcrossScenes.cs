/*
 * Keeps the first instance alive across scene loads and exposes it statically. Any later duplicate
 * is destroyed immediately.
 */
using UnityEngine;

public class StaticAcrossScenes : MonoBehaviour
{
    public static StaticAcrossScenes instance { get; private set; }

    void Awake()
    {
        if(!instance) instance = this;
        else 
        {
            DestroyImmediate(gameObject);
            // Returning here skips DontDestroyOnLoad for the duplicate.
            return;
        }

        DontDestroyOnLoad(gameObject);
    }
}
