/*
 * Holds serialized sound clips and spatial distances for other components to read; nothing here
 * plays audio.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFXObject : MonoBehaviour
{
    public AudioClip sfxPlaced;
    public AudioClip sfxActivated;
    public AudioClip sfxDisabled;
    public AudioClip sfxUpdated;

    [Header("ENEMIES")]
    public List<AudioClip> sfxAttack;
    public AudioClip sfxHurt;
    public AudioClip sfxDeath;
    public List<FootStepData> sfxFootstep;

    /// <summary>
    /// Lets each footstep entry hold its own clip list, since Unity cannot serialize a list of
    /// lists directly.
    /// </summary>
    [System.Serializable]
    public class FootStepData
    {
        public List<AudioClip> sfx;
    }

    /// <summary>
    /// Type de sol sur lequel l'ennemi marche
    /// </summary>
    public enum eGroundType
    {
        DIRT,       //terre
        GRASS,      //herbe
    }

    [Header("SPATIAL")]
    public float minDist;
    public float maxDist;

}
