using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models
{
    /// <summary>
    /// Request DTO for feature flag retrieval by token
    /// </summary>
    internal class FeatureFlagRequestDto
    {
        /// <summary>
        /// Flag names sent for evaluation, serialized as "flags". The list starts empty, never
        /// null.
        /// </summary>
        [JsonProperty("flags")]
        public List<string> Flags { get; set; } = new List<string>(); // flag names to verify

        /// <summary>
        /// Context keys are case-insensitive, so adding two keys that differ only in case throws.
        /// </summary>
        [JsonProperty("context")]
        public Dictionary<string, string> Context { get; set; } =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); // context

    }
}
