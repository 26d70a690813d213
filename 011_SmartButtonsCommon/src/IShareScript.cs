/*
 * Contract for a shared script: name, description, script text, sharing option, optional expiry,
 * and priority.
 */
using System;

namespace SmartButtonsCommon
{
    public interface IShareScript
    {
        string ScriptName { get; set; }

        string Description { get; set; }

        string Script { get; set; }

        string Pcc { get; set; }

        ShareScriptOption ShareOption { get; set; }

        DateTime? ExpirationDateTime { get; set; }

        int Priority { get; set; }
    }
}
