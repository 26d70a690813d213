// Stand-in for the host's response tokens (provider, key, value) and the messages a provider returns.
namespace Fenvato.TravelData.Domain.Common
{
    public class HostToken
    {
        public HostToken(string provider, string key, string value)
        {
            Provider = provider;
            Key = key;
            Value = value;
        }

        public string Provider { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public enum MessageType
    {
        Information,
        Warning,
        Error
    }

    public class ResultMessage
    {
        public MessageType Type { get; set; }
        public string Code { get; set; }
        public string Value { get; set; }
    }
}
