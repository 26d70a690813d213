/*
 * Holds a script URL, its file name and a command that removes it.
 */
using System.Windows.Input;

namespace SmartButtons.Models
{
    public class JsUrlScript
    {
        public string Url { get; set; }
        public ICommand RemoveUrlCommand { get; set; }

        public string UrlFileName { get; set; }
    }
}
