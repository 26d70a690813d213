/*
 * Holds a command text together with a matching mode, and tests a string against that pair. It is
 * a plain rule with settable properties and no link to the blocking flow.
 */
namespace Fenvato.Smartpoint.Plugins.CrypticEntryBlocker.Models
{
    public class BannedCommand
    {
        /// <summary>
        /// This enum has no NotSet member, so its numeric values differ from the enum in
        /// CrypticEntryBlocker. A rule made with the parameterless constructor gets mode 0, which
        /// is BeginsWith.
        /// </summary>
        public enum MatchingType
        {
            BeginsWith,
            Contains,
            Equals,
            EndsWith
        }

        public BannedCommand()
        {
        }

        public BannedCommand(string commandText, MatchingType matchingType)
        {
            this.commandText = commandText;
            this.matchingMode = matchingType;
        }

        private string commandText;

        public string CommandText
        {
            get { return this.commandText; }
            set { this.commandText = value; }
        }

        private MatchingType matchingMode;

        public MatchingType MatchingMode
        {
            get { return this.matchingMode; }
            set { this.matchingMode = value; }
        }

        /// <summary>
        /// For every mode except Equals, the argument is searched for inside the stored text, not
        /// the other way round. For example, with text "*R" and mode BeginsWith, Matches("*") is
        /// true but Matches("*R1") is false. Equals uses ordinal ==, while the other three modes
        /// use the default culture-sensitive, case-sensitive string methods.
        /// </summary>
        public bool Matches(string substring)
        {
            bool retVal = false;

            switch (this.matchingMode)
            {
                case MatchingType.Equals:
                    retVal = substring == this.commandText;
                    break;
                case MatchingType.BeginsWith:
                    retVal = this.commandText.StartsWith(substring);
                    break;
                case MatchingType.Contains:
                    retVal = this.commandText.Contains(substring);
                    break;
                case MatchingType.EndsWith:
                    retVal = this.commandText.EndsWith(substring);
                    break;
            }
            return retVal;
        }
    }
}
