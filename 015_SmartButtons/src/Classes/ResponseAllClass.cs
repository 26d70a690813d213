using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData.Factory;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Gathers every page of a host reply: while a page ends with the more-data mark, the next page is asked
    /// for with MD and added without the mark.
    /// </summary>
    public static class ResponseAllClass
    {
        internal const string MoreDataMark = ")><";
        internal const string MoveDownCommand = "MD";

        /// <summary>Sends the entry through the connection and returns all pages of its reply.</summary>
        public static ReadOnlyCollection<string> ResponseAll(string command, SessionedCommunicationFactory connection, bool clearScreen, bool showInTerminal)
        {
            var te = UIHelper.Instance.CurrentTEControl;
            var allLines = Gather(connection.SendTerminalCommand(command), () => connection.SendTerminalCommand(MoveDownCommand));
            if (showInTerminal)
            {
                allLines.ShowHostResponseLinesInTEControl(te, clearScreen);
            }

            return new ReadOnlyCollection<string>(allLines);
        }

        /// <summary>The reply already on the terminal screen, with its further pages asked for in the terminal.</summary>
        public static ReadOnlyCollection<string> ResponseAllStandard(ReadOnlyCollection<string> linesOnScreen)
        {
            var te = UIHelper.Instance.CurrentTEControl;
            return new ReadOnlyCollection<string>(Gather(linesOnScreen, () =>
            {
                CoreHelper.Instance.SendHostCommand(MoveDownCommand, te, true, true);
                return UIHelper.Instance.GetLinesFromTerminal(te);
            }));
        }

        private static List<string> Gather(IEnumerable<string> firstPage, System.Func<IEnumerable<string>> nextPage)
        {
            var allLines = new List<string>();
            List<string> page = firstPage.ToList();
            while (true)
            {
                int last = page.FindLastIndex(l => l.Trim().Length > 0);
                bool more = last >= 0 && page[last].TrimEnd().EndsWith(MoreDataMark);
                if (more)
                {
                    page[last] = page[last].TrimEnd().Substring(0, page[last].TrimEnd().Length - MoreDataMark.Length);
                }

                allLines.AddRange(page);
                if (!more)
                {
                    return allLines;
                }

                List<string> next = nextPage().ToList();
                if (next.SequenceEqual(page))
                {
                    return allLines;
                }

                page = next;
            }
        }
    }
}
