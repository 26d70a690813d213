namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    /// <summary>
    /// Type of item containing display value and selected item value.
    /// </summary>
    /// <typeparam name="T">Type of value</typeparam>
    public class ComboboxItem<T> : IControlItem<T>
    {
        /// <summary>
        /// desc description
        /// </summary>
        private string description;
        
        /// <summary>
        /// The item
        /// </summary>
        private T item;
        
        /// <summary>
        /// Initializes a new instance of the ComboboxItem class
        /// </summary>
        /// <param name="item">Contained item</param>
        /// <param name="description">display value</param>
        public ComboboxItem(T item, string description = null)
        { 
            this.item = item;
            this.description = description;
        }

        /// <summary>
        /// Gets or sets the item description
        /// </summary>
        public string Description
        {
            get
            {
                // An explicit description wins; a null or empty one falls back to the formatted
                // item value.
                if (!string.IsNullOrEmpty(this.description))
                {
                    return this.description;
                }

                // This fallback is computed on every read, so it follows any change in how the
                // item is formatted.
                return Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers.FormatterHelper.GetDisplayFormat(this.item);
            }

            set
            {
                this.description = value;
            }
        }

        /// <summary>
        /// Gets the item value
        /// </summary>
        public T Value => this.item;
    }
}
