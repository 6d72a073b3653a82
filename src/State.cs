/*
 * Abstract base for the states that StateMachine runs. Every hook is an empty virtual method, so
 * subclasses override only the ones they need.
 */
#region Libraries

#endregion


public abstract class State
{
    #region Variables

    #endregion

    #region Accessors	

    #endregion

    //===============

    #region Unity
    #endregion

    #region Methodes - Public

    public virtual void Initialize() { }
    public virtual void Update() { }
    public virtual void FixedUpdate() { }
    public virtual void LateUpdate() { }
    public virtual void Exit() { }

    #endregion

}
