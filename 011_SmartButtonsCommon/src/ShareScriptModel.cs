/*
 * Concrete shared-script record implementing IShareScript. It adds a record id, a share security
 * code, and a timestamp, and is carried by both response classes.
 */
using System;

namespace SmartButtonsCommon
{
    public class ShareScriptModel : IShareScript
    {
        public string RecordId { get; set; }

        public string ShareSecurityCode { get; set; }

        public string ScriptName { get; set; }

        public string Description { get; set; }

        public string Script { get; set; }

        public string Pcc { get; set; }

        public ShareScriptOption ShareOption { get; set; }

        public DateTime? ExpirationDateTime { get; set; }

        public int Priority { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }
}
