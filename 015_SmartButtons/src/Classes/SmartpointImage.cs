/*
 * Holds an image's name, decoded BitmapFrame and path together as plain data.
 */
using System.Windows.Media.Imaging;

namespace SmartButtons.Classes
{
    public class SmartpointImage
    {
        public string ImageName { get; set; }
        public BitmapFrame ImageSource { get; set; }
        public string ImagePath { get; set; }
    }
}
