/*
 * Shared-script list result. Count is stored separately, not computed from SharedScripts.
 */
using System.Collections.Generic;

namespace SmartButtonsCommon
{
    public class SharedScriptsListResponse
    {
        public List<ShareScriptModel> SharedScripts { get; set; }

        public bool Success { get; set; }

        public int Count { get; set; }
    }
}
