/*
 * Declares an empty component with no fields or methods of its own.
 */
using UnityEngine;


namespace MoreMountains.CorgiEngine
{
    public class BackgroundTree : MonoBehaviour
    {
    }
}
