/*
 * Posts a feature-flag request as JSON to the given endpoint and returns the response as a map
 * from flag name to bool. Invoke checks the endpoint, serializes the payload and calls Post. Post
 * times InternalPost, logs the duration and rethrows failures so Invoke can log them. Invoke does
 * not throw: a blank endpoint, a null response and any exception all produce the same empty
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models;
using Fenvato.Smartpoint.Helpers;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
    internal static class FeatureFlagApi
    {
        /// <summary>
        /// Returned on every failure path. It is one shared static instance, so every caller that
        /// receives it gets the same object.
        /// </summary>
        private static readonly Dictionary<string, bool> EmptyResponse = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        internal static Dictionary<string, bool> Invoke(string endpoint, FeatureFlagRequestDto payload)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(endpoint))
                {
                    Tracing.LogWarning("Feature Flags API endpoint is null or empty.");
                    return EmptyResponse;
                }

                Tracing.LogInformation($"Feature Flags API request received for {payload?.Flags?.Count} flags.");

                var requestJson = JsonConvert.SerializeObject(payload);
                Tracing.LogInformation($"Feature Flags API request payload: {requestJson}");

                var responseDictionary = Post(endpoint, requestJson);

                Tracing.LogInformation($"Feature Flags API response received with {responseDictionary?.Count} entries.");

                return responseDictionary ?? EmptyResponse;
            }
            catch (WebException webEx)
            {
                // Reading the error body can fail too, so it has its own catch. Either way,
                // control falls through to return the empty result.
                try
                {
                    // A WebException that carries an HTTP response, such as an error status, has
                    // its status code and body logged. Failures with no response log only the
                    // exception.
                    if (webEx.Response is HttpWebResponse httpWebResponse)
                    {
                        // Disposing the reader also closes the response stream.
                        using (var streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                        {
                            var errorResponse = streamReader.ReadToEnd();
                            Tracing.LogError(webEx, $"Feature Flags API error {(int)httpWebResponse.StatusCode}: {errorResponse}");
                        }
                    }
                    else
                    {
                        Tracing.LogError(webEx, $"Feature Flags API web exception without response.");
                    }
                }
                catch (Exception e)
                {
                    Tracing.LogError(e, "Feature Flags API unhandled exception occurred while fetching the response.");
                }

                return EmptyResponse;
            }
            catch (Exception ex)
            {
                Tracing.LogError(ex, $"Error while invoking Feature Flags API: {ex.Message}");
                return EmptyResponse;
            }
        }

        /// <summary>
        /// Measures the whole request, from sending to reading the response, and logs the elapsed
        /// milliseconds on both success and failure. A bare throw rethrows the exception unchanged,
        /// so Invoke's WebException handler still catches it.
        /// </summary>
        private static Dictionary<string, bool> Post(string endpoint, string json)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var response = InternalPost(endpoint, json);
                stopwatch.Stop();
                Tracing.LogInformation($"Feature Flags API POST '{endpoint}' completed in {stopwatch.ElapsedMilliseconds} ms.");
                return response;
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                Tracing.LogError(ex, $"Feature Flags API POST '{endpoint}' failed after {stopwatch.ElapsedMilliseconds} ms: {ex.Message}");
                throw;
            }
        }

        private static Dictionary<string, bool> InternalPost(string endpoint, string json)
        {
            var request = CreateRequest(endpoint);
            request.AddJsonPayload(json);
            return request.ReadFeatureFlagResponse();
        }

        /// <summary>
        /// Creates a POST request that declares and accepts JSON. The body is written afterwards by
        /// AddJsonPayload in InternalPost.
        /// </summary>
        private static HttpWebRequest CreateRequest(string endpoint)
        {
            var request = (HttpWebRequest)WebRequest.Create(endpoint);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            return request;
        }
    }
}
