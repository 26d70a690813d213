/*
 * Runs user JavaScript in one shared headless WebView2 engine and turns the result into either
 * program variables or on-screen text. The engine is created and initialized lazily on the first
 * call and reused by every later one until DisposeBrowserEngineAsync. ExecuteSnippetAsync passes
 * the button's variables in under normalized names, writes returned values back into the same
 * dictionary, logs the outcome, and sets CancelProcesing on failure. RunJsSnippetTest runs code
 * with no variables and shows the result in a ContentControl.
 */
using Newtonsoft.Json;
using SmartButtons.Models;
using SmartButtons.Telemetry;
using SmartButtons.ViewModels;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Fenvato.Logging;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.JsRuntime
{
    /// <summary>
    /// Provides methods for creating and managing JavaScript runtimes and script execution environments.
    /// </summary>
    /// <remarks>JsSnippet exposes internal methods for initializing a shared headless WebView2 browser
    /// instance and executing JavaScript code in a browser context. All methods are internal and
    /// designed for use within the containing assembly.</remarks>
    internal static class JsSnippet
    {
        /// <summary>
        /// ExecutionAndPublication lets only one thread run the factory, so concurrent first
        /// callers await the same initialization task. A failed initialization stays cached as a
        /// faulted task that every await rethrows.
        /// </summary>
        private static readonly Lazy<Task<HeadlessWebView2JsExecutor>> _lazyBrowserEngine = new Lazy<Task<HeadlessWebView2JsExecutor>>(async () =>
        {
            var engine = new HeadlessWebView2JsExecutor();
            
            await engine.InitializeAsync().ConfigureAwait(false);
            
            return engine;
            
        }, LazyThreadSafetyMode.ExecutionAndPublication);
        
        private static Task<HeadlessWebView2JsExecutor> GetBrowserEngineAsync() => _lazyBrowserEngine.Value;
        
        internal static async Task DisposeBrowserEngineAsync()
        {
            // Checks IsValueCreated so that disposing never starts an engine that was never
            // requested.
            if (_lazyBrowserEngine.IsValueCreated)
            {
                var engine = await _lazyBrowserEngine.Value;

                engine?.Dispose();
            }
        }

        internal static async Task ExecuteSnippetAsync(JsSnippetData jsSnippetData, ButtonConfig config)
        {
            // A null snippet is skipped without cancelling processing.
            if (jsSnippetData == null)
            {
                return;
            }

            // This is awaited outside the try below, so an initialization exception propagates to
            // the caller rather than becoming a message.
            var browserEngine = await GetBrowserEngineAsync();

            if (browserEngine == null)
            {
                UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons warning message", new List<string>
                {
                    "JS snippet evaluation failed:", "Browser engine failed to initialize."
                }, MessageBoxImage.Exclamation);

                // Flags the config as cancelled, the same as a failed run does below.
                config.CancelProcesing = true;

                return;
            }

            var jsCode = jsSnippetData.JsCode;

            JavascriptResponse response = null;
            
            string responseException = null;

            try
            {
                // Keys go in normalized, so '1st-name' arrives as '_1st_name'.
                // ConfigureAwait(true) resumes on the calling context for the message boxes and
                // config updates that follow.
                response = await browserEngine.RunScriptAsync(jsCode, Normalize(config.VariableVsdValue), jsSnippetData.ScriptToLoad).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                responseException = ex.Message;
            }

            // Success here only means no exception was thrown; a response that reports failure is
            // still logged as successful.
            var logParams = new Dictionary<string, object>
            {
                { "Success", string.IsNullOrEmpty(responseException) },
                { "ErrorMessage", responseException }
            };

            SbTelemetryHelper.Instance.Log(TraceCustomEvent.EventType.Blank, "Js Snippet Run Log", logParams);

            // A run counts as good only if a response came back, reports success, and carries a
            // non-null result.
            if (response != null && response.Success && response.Result != null)
            {
                if (response.Result is ExpandoObject expando)
                {
                    if (expando.Any())
                    {
                        // Entries with empty keys are dropped. The rest overwrite any existing
                        // variable of that name, using the key as the script returned it, and null
                        // values become empty strings.
                        var keyValuePairs = expando.Where(a => !string.IsNullOrEmpty(a.Key)).ToArray();

                        foreach (var kvp in keyValuePairs)
                        {
                            config.VariableVsdValue[kvp.Key] = kvp.Value == null ? string.Empty : kvp.Value.ToString();
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(jsSnippetData.VarName))
                {
                    // A non-object result is stored as text under VarName; without a VarName it is
                    // discarded.
                    config.VariableVsdValue[jsSnippetData.VarName] = response.Result.ToString();
                }
            }
            else
            {
                // Builds the failure text from the response's message, or else the exception
                // message, followed by a note when a response came back with no result. For
                // example, message 'x' with a null result gives 'x' and the note on two lines.
                string someWrongMessage = response != null && response.Result == null ? "Response result object is NULL." : string.Empty;

                string exceptionMessage = response?.Message ?? responseException;

                if (string.IsNullOrEmpty(exceptionMessage))
                {
                    exceptionMessage = someWrongMessage;
                }
                else
                {
                    exceptionMessage += Environment.NewLine + someWrongMessage;
                }

                UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons message", new List<string>
                {
                    "JS snippet evaluation failed: ", exceptionMessage
                }, MessageBoxImage.Exclamation);

                config.CancelProcesing = true;
            }
        }

        /// <summary>
        /// Runs code with an empty variable set and shows the outcome in responseContent instead of
        /// updating any variables.
        /// </summary>
        internal static async Task RunJsSnippetTest(ContentControl responseContent, string jsCode, string[] scriptsUrls)
        {
            JavascriptResponse response = null;

            string responseException = null;

            try
            {
                // A null script returns before the engine is touched, leaving the content
                // unchanged.
                if (jsCode == null)
                {
                    return;
                }

                var browserEngine = await GetBrowserEngineAsync();

                if (browserEngine == null)
                {
                    UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons warning message", new List<string>
                    {
                        "JS snippet evaluation failed:\nBrowser engine failed to initialize."
                    }, MessageBoxImage.Exclamation);

                    return;
                }

                // ConfigureAwait(true) keeps the continuation on the calling context, which the
                // WPF controls created below need when that context is the UI thread.
                response = await browserEngine.RunScriptAsync(jsCode, new Dictionary<string, string>(), scriptsUrls).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                responseException = ex.Message;
            }

            if (response != null && response.Success && response.Result != null)
            {
                if (response.Result is ExpandoObject expando)
                {
                    // An empty object leaves the previous content in place.
                    if (expando.Any())
                    {
                        var keyValuePairs = expando.Where(a => !string.IsNullOrEmpty(a.Key)).ToArray();

                        var stackPanel = new StackPanel
                        {
                            Orientation = Orientation.Vertical
                        };

                        foreach (var kvp in keyValuePairs)
                        {
                            var tb = new TextBlock
                            {
                                Text = $"VarName '{kvp.Key}': {kvp.Value}",
                                Margin = new Thickness(0, 0, 0, 3)
                            };
                            stackPanel.Children.Add(tb);
                        }

                        responseContent.Content = stackPanel;
                    }
                }
                else if (response.Result is string returnStringResponse)
                {
                    var tb = new TextBlock
                    {
                        Text = returnStringResponse,
                        Margin = new Thickness(0, 0, 0, 3),
                        TextWrapping = TextWrapping.Wrap
                    };

                    responseContent.Content = tb;
                }
                else
                {
                    // Results that are neither objects nor strings are shown as the whole response
                    // serialized to JSON.
                    var tb = new TextBlock
                    {
                        Text = "Not supported return type. JSON string: " + JsonConvert.SerializeObject(response),
                        Margin = new Thickness(0, 0, 0, 3),
                        TextWrapping = TextWrapping.Wrap
                    };

                    responseContent.Content = tb;
                }
            }
            else
            {
                string someWrongMessage = response != null && response.Result == null ? "Response result object is NULL." : string.Empty;

                string exceptionMessage = response?.Message ?? responseException;

                if (string.IsNullOrEmpty(exceptionMessage))
                {
                    exceptionMessage = someWrongMessage;
                }
                else
                {
                    exceptionMessage += Environment.NewLine + someWrongMessage;
                }

                var tb = new TextBlock
                {
                    Text = "JS snippet evaluation failed: " + exceptionMessage,
                    Margin = new Thickness(0, 0, 0, 3),
                    TextWrapping = TextWrapping.Wrap
                };

                responseContent.Content = tb;
            }
        }

        /// <summary>
        /// Returns a copy with rewritten keys. ToDictionary throws ArgumentException when two keys
        /// map to the same name; for example, 'a-b' and 'a b' both become 'a_b'.
        /// </summary>
        private static Dictionary<string, string> Normalize(Dictionary<string, string> variableVsdValue)
        {
            if (variableVsdValue == null)
            {
                return null;
            }

            return variableVsdValue.ToDictionary(a => ReplaceInvalidCharactersIfAny(a.Key), a => a.Value);
        }

        /// <summary>
        /// Rewrites a variable name so it holds only ASCII letters, digits and underscores and does
        /// not start with a digit. A leading digit gets an underscore prefix, and every other
        /// character becomes an underscore.
        /// </summary>
        private static string ReplaceInvalidCharactersIfAny(string variableName)
        {
            // Null, empty and whitespace-only names pass through unchanged.
            if (string.IsNullOrWhiteSpace(variableName))
            {
                return variableName;
            }

            // If it starts with a digit, prefix with underscore
            if (Regex.IsMatch(variableName, @"^\d"))
            {
                variableName = "_" + variableName;
            }

            // Replace invalid characters with underscores
            return Regex.Replace(variableName, @"[^a-zA-Z0-9_]", "_");
        }
    }
}
