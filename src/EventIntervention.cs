/*
 * Plain data for one event-driven intervention: its trigger type, text, a numeric value, display
 * flags, and an optional hand pointer with a position or a motion.
 */
using UnityEngine;


public class EventIntervention
{
    public enum eEventIntervention
    {
        NONE,

        TIPS,
        START,
        FIRST_EDITOR,
        FIRST_PLAY,
        LOST_STAR,
        DEATH,
        TIME
    };

    public eEventIntervention type;
    public string text;
    public float value;

    public bool once;

    public bool addToTips;

    public bool hasHand;
    public float dir;
    public Vector3 posHand;
    public bool isMovingHand;
    public Vector3 targetPosHand;

    /// <summary>
    /// Stays -1 unless something assigns it.
    /// </summary>
    public int idFollowedBy = -1;
}
