// Stand-in for the host's documentation option model.
using System.Collections.Generic;

namespace Fenvato.DocumentationLibrary.Model
{
    public class DocumentationOption
    {
        public string Title { get; set; }

        public List<string> Entries { get; set; } = new List<string>();
    }
}
