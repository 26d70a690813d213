namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels
{
    /// <summary>
    /// An item of a radio group: its value and the description shown for it.
    /// </summary>
    public class ControlItem<T> : IControlItem<T>
    {
        public ControlItem(T value)
        {
            this.Value = value;
        }

        public string Description { get; set; }

        public T Value { get; }
    }
}
