// Stand-in for the host's documentation library: documentation options and sending their entries.
using System.Collections.Generic;
using Fenvato.DocumentationLibrary.Model;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

namespace Fenvato.DocumentationLibrary
{
    public interface IDocumentationFacade
    {
    }

    public interface IDocumentOptionsProvider
    {
        List<DocumentationOption> GetDocumentationOptions();
    }

    public class PNRAssistDocumentationFacade : IDocumentationFacade
    {
    }

    /// <summary>Returns the organisation's documentation options, as the example or a test gave them.</summary>
    public class PnrAssistDocumentationProvider : IDocumentOptionsProvider
    {
        public static List<DocumentationOption> Options { get; } = new List<DocumentationOption>();

        public List<DocumentationOption> GetDocumentationOptions() => new List<DocumentationOption>(Options);
    }

    public class EntriesManager
    {
        private readonly IDocumentationFacade documentationFacade;

        public EntriesManager(IDocumentationFacade documentationFacade)
        {
            this.documentationFacade = documentationFacade;
        }

        /// <summary>Sends the option's entries, in order, to the terminal.</summary>
        public void SendEntries(List<string> entries, AirfareQuote fareQuote, List<AirSegment> segments)
        {
            foreach (string entry in entries)
            {
                HostTerminal.Send(entry);
            }
        }
    }
}
