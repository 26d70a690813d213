/*
 * Creates the shared MagicButton collection. The property is static, so constructing another
 * MagicButtonsVM replaces the collection for every reader.
 */
using System.Collections.ObjectModel;

namespace SmartButtons.Classes
{
    public class MagicButtonsVM
    {
        public static ObservableCollection<MagicButton> MagicButtonsCollection { get; set; }

        public MagicButtonsVM()
        {
            MagicButtonsCollection = new ObservableCollection<MagicButton>();
        }
    }
}
