namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.Models
{
    /// <summary>
    /// File line
    /// </summary>
    internal class FileLine
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileLine"/> class
        /// </summary>
        /// <param name="name">Text</param>
        /// <param name="enable">Enable</param>
        public FileLine(string name = "", bool enable = false)
        {
            // With no arguments the line has empty text and is disabled.
            this.Text = name;
            this.Enable = enable;
        }

        /// <summary>
        /// Gets or sets Text
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether Is Enable
        /// </summary>
        public bool Enable { get; set; }
    }
}
