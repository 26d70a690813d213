/*
 * Sends one configured HTTP API call and stores its parsed reply in the button's variables under
 * this container's name. The configured parameter names pick which variables are sent: as a
 * URL-encoded query string for GET, or as a JSON body for POST. The reply is first read as a JSON
 * string array joined with ';'. If that fails, it is read as key/value objects turned into
 * "value**key" items, and otherwise it is kept as raw text. HTTP and transport failures are shown
 * in a message box and leave the variable untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using Fenvato.Smartpoint.Helpers.UI;
using Web = System.Web;


namespace SmartButtons.ProcessingLogic
{
    class ApiCall
    {
        readonly ButtonConfig _config;
        readonly ConfigContainer _configContainer;

        public ApiCall(ButtonConfig config, ConfigContainer configContainer)
        {
            _config = config;
            _configContainer = configContainer;
        }

        internal void ProcessApiCall()
        {
            ApiCallElement apiCall = _configContainer.ApiCallData;
            // Parameter names may be separated by ';' or ',' and wrapped in brackets, so "[a], b;"
            // yields "a" and "b". Blank pieces are dropped.
            IEnumerable<string> parameters = apiCall.Parameters.Split(';', ',')
                .Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => a.Trim().TrimEnd(']').TrimStart('['));
            // Keeps only variables whose key equals a parameter name exactly, case-sensitive.
            // Parameters with no matching variable are skipped without notice.
            KeyValuePair<string, string>[] requestDict =
                _config.VariableVsdValue.Where(a => parameters.Any(p => p.Equals(a.Key))).ToArray();
            // The result is null rather than empty when nothing matched, so the URL is left as
            // configured. For example, {a: "x y"} gives "a=x+y".
            string queryString = requestDict.Length == 0 ? null : string.Join("&",
                requestDict.Select(a => Web.HttpUtility.UrlEncode(a.Key) + "=" + Web.HttpUtility.UrlEncode(a.Value)));
            // For GET, trailing '/' and '?' are removed before the query is appended, so
            // "api/items/" with "a=1" becomes "api/items?a=1". POST keeps the URL as is and sends
            // the same pairs in the body instead.
            string url = queryString == null || apiCall.HttpMethod == HttpMethodEnum.Post
                ? apiCall.Url
                : apiCall.Url.TrimEnd('/', '?') + "?" + queryString;
            
            try
            {
                string content = string.Empty;
                using (WebRequestHandler handler = new WebRequestHandler())
                {
                    using (HttpClient client = new HttpClient(handler))
                    {
                        // Only Basic and HeaderKey add a header. For Basic, the stored value is
                        // sent verbatim, so it has to hold the complete header value, scheme
                        // included.
                        switch (apiCall.AuthorizationType)
                        {
                            case AuthorizationEnumType.Basic:
                                client.DefaultRequestHeaders.Add("Authorization", apiCall.AuthorizationHeaderValue);
                                break;
                            case AuthorizationEnumType.HeaderKey:
                                client.DefaultRequestHeaders.Add(apiCall.KeyAuthHeaderName,
                                    apiCall.KeyAuthHeaderValue);
                                break;
                        }
                        HttpResponseMessage response = null;
                        switch (apiCall.HttpMethod)
                        {
                            case HttpMethodEnum.Get:
                                // Blocking on Result wraps transport failures in
                                // AggregateException, which the second catch below handles.
                                response = client.GetAsync(url).Result;
                                break;
                            
                            case HttpMethodEnum.Post:
                                // Newtonsoft writes each pair as an object, so the body looks like
                                // [{"Key":"a","Value":"x"}].
                                string jsonString = JsonConvert.SerializeObject(requestDict);
                                response = client.PostAsync(url, new StringContent(jsonString, System.Text.Encoding.UTF8, "application/json")).Result;
                                break;
                        }

                        // Any method value other than Get or Post leaves response null, so nothing
                        // is sent and content stays empty.
                        if (response?.Content != null)
                        {
                            // A non-success status throws HttpRequestException before the body is
                            // read, so the variable is not updated.
                            response.EnsureSuccessStatusCode();
                            content = response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
                var jsonResult = new string[] {};
                try
                {
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        // A reply like ["a","b"] is stored as "a;b". Any parse failure is
                        // swallowed and leaves the empty array, so the fallback below runs.
                        jsonResult = JsonConvert.DeserializeObject<string[]>(content);
                    }
                }
                catch (Exception)
                {
                }

                if (jsonResult == null || !jsonResult.Any())
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(content))
                        {
                            // A reply like [{"Key":"k","Value":"v"}] gives "v**k". If no pair has
                            // both parts non-blank, or parsing fails, the raw text is kept.
                            KeyValuePair<string, string>[] jsonValueResult = JsonConvert.DeserializeObject<KeyValuePair<string, string>[]>(content);
                            if (jsonValueResult.Any(a => !string.IsNullOrWhiteSpace(a.Key) && !string.IsNullOrWhiteSpace(a.Value)))
                            {
                                content = string.Join(";", jsonValueResult.Select(a => a.Value + "**" + a.Key));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    
                    // Overwrites any existing variable of that name. An empty reply stores an
                    // empty string.
                    _config.VariableVsdValue[_configContainer.Name] = content;
                }
                else
                {
                    _config.VariableVsdValue[_configContainer.Name] = string.Join(";", jsonResult);
                }
            }
            catch (HttpRequestException ex)
            {
                UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons plugin message", new List<string>() { "API request to " + url + " failed: " + ex.Message }, System.Windows.MessageBoxImage.Exclamation);
            }
            catch (AggregateException ex)
            {
                // Prefers the inner exception's message, because Result wraps the underlying
                // failure.
                UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons plugin message", new List<string>() { "API request to " + url + " failed: " + (ex.InnerException?.Message ?? ex.Message) }, System.Windows.MessageBoxImage.Exclamation);
            }
        }
    }
}
