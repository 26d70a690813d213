/*
 * Holds an API call's settings as strings and turns Method and AuthType into enum values on every
 * read with a case-insensitive Enum.TryParse; the parse result is ignored, so a null or unmatched
 * string yields the enum's default value.
 */
using System;

namespace SmartButtons.Models
{
    public class ApiCallElement
    {
        public string Method { get; set; }
        public string AuthType { get; set; }
        public string Parameters { get; set; }
        
        public string AuthorizationHeaderValue { get; set; }
        public string KeyAuthHeaderName { get; set; }
        public string KeyAuthHeaderValue { get; set; }
        public string Url { get; set; }
        public AuthorizationEnumType AuthorizationType
        {
            get
            {
                Enum.TryParse(AuthType, true, out AuthorizationEnumType authorizationType);
                return authorizationType;
            }
        }
        
        public HttpMethodEnum HttpMethod
        {
            get
            {
                Enum.TryParse(Method, true, out HttpMethodEnum httpMethod);
                return httpMethod;
            }
        }
    }
}
