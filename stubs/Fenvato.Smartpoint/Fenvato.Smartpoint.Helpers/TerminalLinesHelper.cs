// Stand-in for the host's terminal lines helper: a reply's lines, with every further page the host holds
// (a page that ends in ")>" continues; "MD" moves down to the next one).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Helpers
{
    public static class TerminalLinesHelper
    {
        public static Collection<string> GetTerminalLines(CommunicationFactory factory, ReadOnlyCollection<string> firstPage, bool allPages)
        {
            var lines = new Collection<string>(firstPage.ToList());
            IList<string> page = firstPage;
            while (allPages && page.Count > 0 && page[page.Count - 1].Trim().EndsWith(")>"))
            {
                page = factory.SendTerminalCommand("MD");
                foreach (string line in page)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }
    }
}
