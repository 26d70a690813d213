namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels
{
    /// <summary>
    /// Implements a way to add a value to a control.
    /// </summary>
    public interface IControlItem<out TValue>
    {
        /// <summary>
        /// The description of the ControlItem.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Value of the ControlItem.
        /// </summary>
        TValue Value { get; }
    }
}
