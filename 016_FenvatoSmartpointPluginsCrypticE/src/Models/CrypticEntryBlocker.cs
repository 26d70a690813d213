/*
 * Extends the host's blocker record with matching logic. Matching works by reading the Pattern
 * text as the name of a match mode. The copy constructor takes the host record's fields. Matches
 * then compares the issued command against Command with invariant, case-insensitive comparisons,
 * and only for a mode that parses.
 */
using System;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Plugins.CrypticEntryBlocker.Properties;

namespace Fenvato.Smartpoint.Plugins.CrypticEntryBlocker.Models
{
    public class CrypticEntryBlocker : HostEntryBlocker
    {
        public enum MatchingType
        {
            NotSet,
            BeginsWith,
            Contains,
            Equals,
            EndsWith
        }

        public CrypticEntryBlocker()
        { }

        /// <summary>
        /// Copies the six host fields so that a rule loaded from the service keeps its command,
        /// pattern and message.
        /// </summary>
        public CrypticEntryBlocker(HostEntryBlocker hostEntryBlocker)
        {
            Command = hostEntryBlocker.Command;
            Id = hostEntryBlocker.Id;
            Pattern = hostEntryBlocker.Pattern;
            Tenant = hostEntryBlocker.Tenant;
            ReplicationServiceId = hostEntryBlocker.ReplicationServiceId;
            Message = hostEntryBlocker.Message;
        }

        /// <summary>
        /// Pattern is parsed again on every read. TryParse is case-sensitive here, so "Equals"
        /// parses but "equals" does not. A numeric string such as "3" gives Equals. A null or
        /// unknown name leaves the default value, NotSet.
        /// </summary>
        public MatchingType MatchingMode
        {
            get
            {
                MatchingType retVal;

                try
                {
                    Enum.TryParse(Pattern, out retVal);
                }
                catch (Exception error)
                {
                    retVal = MatchingType.NotSet;
                    Tracing.LogError(error, Resources.Error_in_parsing_the_MatchType_);
                }

                return retVal;
            }
        }

        /// <summary>
        /// Equals, BeginsWith, Contains and EndsWith ignore case.
        /// </summary>
        public bool Matches(string issuedCommand)
        {
            bool retVal;

            // Any value that is not one of the four modes falls to default and matches nothing.
            // That covers NotSet and numbers with no name, such as "9".
            switch (MatchingMode)
            {
                case MatchingType.Equals:
                    retVal = issuedCommand.Equals(this.Command, StringComparison.InvariantCultureIgnoreCase);
                    break;
                case MatchingType.BeginsWith:
                    // With Command "*R", the entry "*r1" matches but "1*R" does not. An empty
                    // Command matches every entry here, and in the Contains case too.
                    retVal = issuedCommand.StartsWith(Command, StringComparison.InvariantCultureIgnoreCase);
                    break;
                case MatchingType.Contains:
                    retVal = issuedCommand.IndexOf(this.Command, StringComparison.InvariantCultureIgnoreCase) >= 0;
                    break;
                case MatchingType.EndsWith:
                    retVal = issuedCommand.EndsWith(Command, StringComparison.InvariantCultureIgnoreCase);
                    break;
                default:
                    retVal = false;
                    break;
            }

            return retVal;
        }
    }
}
