/*
 * Records a MagicButton with an int position and a ButtonType, as plain properties that raise no
 * change notification.
 */
using SmartButtons.Classes;
using SmartButtons.ViewModels;

namespace SmartButtons.Models
{
    public class HiddenButtonsClass
    {
        public SmartButtons.Classes.MagicButton magicButton
        {
            get; set;
        }
        public int position { get; set; }

        public ButtonType buttonType { get; set; }
    }
}
