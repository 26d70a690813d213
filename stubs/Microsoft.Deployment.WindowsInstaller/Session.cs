// Stand-in for the Windows Installer session a custom action runs in: its properties, its data and its log.
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class Session
    {
        /// <summary>The installer's properties; a property never set reads as empty, as in Windows Installer.</summary>
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public CustomActionData CustomActionData { get; } = new CustomActionData();

        /// <summary>Every line written to the installation log.</summary>
        public List<string> LogLines { get; } = new List<string>();

        /// <summary>Every message shown to the user, with its type.</summary>
        public List<KeyValuePair<InstallMessage, string>> Messages { get; } = new List<KeyValuePair<InstallMessage, string>>();

        public string this[string property]
        {
            get { return Properties.TryGetValue(property, out var value) ? value : string.Empty; }
            set { Properties[property] = value; }
        }

        public void Log(string msg)
        {
            LogLines.Add(msg);
        }

        public void Log(string format, params object[] args)
        {
            LogLines.Add(string.Format(format, args));
        }

        /// <summary>No user answers here: the message is recorded and answered with None, as with no UI.</summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            Messages.Add(new KeyValuePair<InstallMessage, string>(messageType, record.FormatString));
            return MessageResult.None;
        }
    }
}
