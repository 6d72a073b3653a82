/*
 * Base class whose Start and ResetBehavior do nothing until overridden.
 */
using UnityEngine;

public class BehaviorComponent
{
    public virtual void Start()
    {
    }

    public virtual void ResetBehavior()
    {
        
    }
}
