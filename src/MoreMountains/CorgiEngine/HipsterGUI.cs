/*
 * Hides the GUIManager avatar once, when this object starts.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class HipsterGUI : MonoBehaviour {

        // Use this for initialization
        void Start ()
        {
            Renvevo.Singleton<GUIManager>.Instance.SetAvatarActive(false);
        }
    }
}
