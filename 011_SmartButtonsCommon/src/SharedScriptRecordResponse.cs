/*
 * Result of a single shared-script call: the record, HTTP status, success flag, and new security
 * code.
 */
namespace SmartButtonsCommon
{
    public class SharedScriptRecordResponse
    {
        public ShareScriptModel SharedScriptRecord { get; set; }

        public int HttpStatusCode { get; set; }

        public string NewSecurityCode { get; set; }

        public bool Success { get; set; }
    }
}
