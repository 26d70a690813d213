/*
 * Sends a feature-flag request over HttpWebRequest: one method writes a JSON string as the UTF-8
 * request body, the other gets the response and turns an OK JSON body into a flag dictionary.
 * AddJsonPayload must come before ReadFeatureFlagResponse, because the body is written to the
 * request stream before GetResponse completes the exchange. Failures in reading the response give
 * null rather than an exception, except those thrown by GetResponse itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions
{
    internal static class HttpWebRequestExtensions
    {
        public static void AddJsonPayload(this HttpWebRequest request, string json)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            // A null payload is sent as an empty body.
            if (json == null) json = string.Empty;

            // Headers such as ContentType can't be changed once the request stream is obtained, so
            // callers set them first. Disposing the stream finishes the body.
            byte[] payloadBytes = Encoding.UTF8.GetBytes(json);
            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(payloadBytes, 0, payloadBytes.Length);
            }
        }

        public static Dictionary<string, bool> ReadFeatureFlagResponse(this HttpWebRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                var json = reader.ReadToEnd();
                Tracing.LogInformation($"Feature Flags API status: {(int)response.StatusCode} {response.StatusDescription}");

                if (response.StatusCode != HttpStatusCode.OK || string.IsNullOrWhiteSpace(json))
                {
                    // The status and body are checked before parsing, so an empty OK body also
                    // returns null.
                    return null; // Treat non-OK as failure
                }
                Tracing.LogInformation("Feature Flags API response: " + json);
                try
                {
                        var parsed = JsonConvert.DeserializeObject<FeatureFlagResponseDto>(json);
                        // The copy uses case-insensitive keys, so a flag is found in any letter
                        // case. Two keys that differ only in case make the constructor throw, and
                        // the catch turns that into null.
                        return parsed != null
                            ? new Dictionary<string, bool>(parsed,StringComparer.OrdinalIgnoreCase)
                            : null;
                }
                catch (Exception ex)
                {
                    Tracing.LogError(ex, "Failed to deserialize Feature Flags response (dictionary format).");
                    return null;
                }
            }
        }
    }
}
