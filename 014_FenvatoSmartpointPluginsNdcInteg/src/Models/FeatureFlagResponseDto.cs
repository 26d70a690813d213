using System;
using System.Collections.Generic;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models
{
    /// <summary>
    /// Response DTO for feature flag retrieval by token
    /// </summary>
    internal class FeatureFlagResponseDto : Dictionary<string, bool>
    {
        /// <summary>
        /// Flag lookups ignore case, so "ff_x" finds a value returned as "FF_X".
        /// </summary>
        public FeatureFlagResponseDto() : base(StringComparer.OrdinalIgnoreCase)
        {

        }
    }
}
