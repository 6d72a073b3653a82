/*
 * Keeps an on/off flag and raises OnToggle with the new value only when Activate or Deactivate
 * actually changes it. Toggle flips the flag, and Reset forces it off. Because the flag starts
 * off, a Reset on a fresh entity raises no event.
 */
using Renvevo;
using Ferr;
using UnityEngine;

public class TogglableEntity : MonoBehaviour
{

    public delegate void ToggleEventHandler(bool activated);

    public event ToggleEventHandler OnToggle;

    private bool activated = false;

    public void Reset()
    {
        Deactivate();
    }

    public virtual void Activate()
    {
        if (activated == false)
        {
            activated = true;
            if (OnToggle != null)
                OnToggle(activated);
        }
    }

    public virtual void Deactivate()
    {
        if (activated == true)
        {
            activated = false;
            if (OnToggle != null)
                OnToggle(activated);
        }
    }

    public void Toggle()
    {
        if (activated)
            Deactivate();
        else
            Activate();
    }

    public bool IsActivated()
    {
        return activated;
    }
}
