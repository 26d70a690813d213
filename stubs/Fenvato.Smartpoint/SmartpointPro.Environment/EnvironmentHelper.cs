// Stand-in for the host's environment settings: the named service endpoints (none unless the example or a test sets them).
using System.Collections.Generic;

namespace SmartpointPro.Environment
{
    public class EnvironmentHelper
    {
        public static EnvironmentHelper Instance { get; set; } = new EnvironmentHelper();

        public Dictionary<string, string> Endpoints { get; } = new Dictionary<string, string>();
    }
}
