// Stand-in for the Hotel Retail library's launch parameters of its shopping window.
using System;
using Fenvato.Core.Domain;

namespace Fenvato.Core.Interfaces.Models
{
    public class LaunchParameters
    {
        public string TerminalEntry { get; set; }
        public TestProviderMode? TestProviderMode { get; set; }
        public Guid SessionId { get; set; }
        public string ZToken { get; set; }
        public string Environment { get; set; }
    }
}
