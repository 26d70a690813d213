/*
 * Holds one named variable with a description, an advanced-format flag and a reference to a WPF
 * Button.
 */
using System.Windows.Controls;

namespace SmartButtons.Models
{
    public class GdsVariableData
    {
		public string Name { get; set; }
		public string Description { get; set; }
        public bool HasAdvancedFormat { get; set; }
        public Button button { get; set; } 
	}
}
