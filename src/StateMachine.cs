/*
 * Switch runs Exit on the current state, then Initialize on the next one. Re-entering the same
 * state requires val_forced, and StateCur must be set before the first Switch.
 */
#region Libraries

#endregion


public abstract class StateMachine
{
    #region Variables

    #endregion

    #region Accessors	
    public State StateCur { get; protected set; }
    #endregion

    //===============

    #region Methodes - Public

    public void Switch(State val_stateNext, bool val_forced = false)
    {
        if (!val_forced && val_stateNext == StateCur)
        {
            return;
        }

        StateCur.Exit();

        StateCur = val_stateNext;

        StateCur.Initialize();
    }

    #endregion
}
