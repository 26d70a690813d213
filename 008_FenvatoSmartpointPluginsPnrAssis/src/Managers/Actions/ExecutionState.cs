namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    /// <summary>
    /// Execution state
    /// </summary>
    public enum ExecutionState
    {
        /// <summary>
        /// Pending execution
        /// </summary>
        Pending,

        /// <summary>
        /// Started execution
        /// </summary>
        Started,

        /// <summary>
        /// Paused execution
        /// </summary>
        Paused,

        /// <summary>
        /// Finished execution
        /// </summary>
        Finished,

        /// <summary>
        /// Aborted execution
        /// </summary>
        Aborted,

        /// <summary>
        /// Resumed execution
        /// </summary>
        Resumed,

        /// <summary>
        /// Resumed while more than one form is minimized
        /// </summary>
        Resume
    }
}
