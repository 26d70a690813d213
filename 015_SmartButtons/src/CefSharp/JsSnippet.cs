/*
 * Runs a button's JavaScript snippet in a shared BrowserEngine created on first use, and feeds the
 * result back into the button's variable values or into a test display. ExecuteSnippet passes the
 * variables with keys rewritten into valid JavaScript identifiers, then stores either each
 * property of a returned object or one value under the snippet's variable name; failures show a
 * warning and cancel processing. RunJsSnippetTest runs code with no variables and renders the
 * outcome into a WPF content control.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using Newtonsoft.Json;
using SmartButtons.Classes;
using SmartButtons.Telemetry;
using SmartButtons.ViewModels;
using Fenvato.Logging;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.CefSharp;

internal static class JsSnippet
{
    /// <summary>
    /// Created lazily by InitializeBrowserEngine and reused by later calls; stays null when
    /// CefSharp.dll is missing or too old.
    /// </summary>
    internal static BrowserEngine JsBrowserEngine;

    internal static void ExecuteSnippet(JsSnippetData jsSnippetData, Models.ButtonConfig config)
    {
        if (jsSnippetData == null)
            return;

        if (JsBrowserEngine == null)
            InitializeBrowserEngine();
        if (JsBrowserEngine == null)
            return;

        var jsCode = jsSnippetData.JsCode;
        JavascriptResponse response = null;

        string jsErrorMsg = null;
        try
        {
            // Normalize runs inside the try, so its failures, such as keys that collide after
            // rewriting, end up in jsErrorMsg.
            response = JsBrowserEngine.RunScript(jsCode, Normalize(config.VariableVsdValue), jsSnippetData.ScriptToLoad);
        }
        catch (Exception ex)
        {
            jsErrorMsg = ex.Message;
        }

        // Success here reflects only whether an exception was thrown, not the script's own
        // response.
        SbTelemetryHelper.Instance.Log(TraceCustomEvent.EventType.Information, "Js Snippet Run Log", new()
        {
            { "Success", string.IsNullOrEmpty(jsErrorMsg) },
            { "ErrorMessage", jsErrorMsg },
        });

        if (response == null || !response.Success || response.Result == null)
        {
            // A null Result adds a note after any engine or exception message; a failed response
            // with message 'x' and null result shows 'x', then the note on a new line.
            var responseResultMessage = response != null && response.Result == null ? "Response result object is NULL." : string.Empty;
            var exceptionMessage = response?.Message ?? jsErrorMsg;

            if (string.IsNullOrEmpty(exceptionMessage))
                exceptionMessage = responseResultMessage;
            else
                exceptionMessage = exceptionMessage + Environment.NewLine + responseResultMessage;

            UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons message", new() { "JS snippet evaluation failed: ", exceptionMessage }, MessageBoxImage.Warning);
            config.CancelProcesing = true;
            return;
        }

        // An object returned by the script arrives as an ExpandoObject; each named property adds
        // or overwrites a variable, null stored as empty. Any other result is stored as its
        // ToString text under VarName, or dropped when VarName is empty.
        if (response.Result is ExpandoObject responseExpandoObject)
        {
            if (responseExpandoObject.Any())
                foreach (var keyValue in responseExpandoObject.Where(a => !string.IsNullOrEmpty(a.Key)).ToArray())
                    config.VariableVsdValue[keyValue.Key] = keyValue.Value == null ? string.Empty : keyValue.Value.ToString();
        }
        else if (!string.IsNullOrEmpty(jsSnippetData.VarName))
        {
            config.VariableVsdValue[jsSnippetData.VarName] = response.Result.ToString();
        }
    }

    internal static void InitializeBrowserEngine()
    {
        var installationFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? Helper.SearchSmartPointPath();
        var cefSharpPath = Path.Combine(installationFolder, "CefSharp.dll");
        if (File.Exists(cefSharpPath))
        {
            var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(cefSharpPath);
            // An unparsable file version skips this check and the engine is still created.
            if (Version.TryParse(fileVersionInfo.FileVersion, out var version) && version < CefSharpHelper.MinVersion)
            {
                UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons message - JavaScript snippet", new() { "To be able to execute 'JsSnippet' you need to update Contoso Smartpoint App to latest version (9.1 or higher)." }, MessageBoxImage.Warning);
                return;
            }

            // The major version decides which CefSharp API paths BrowserEngine takes.
            JsBrowserEngine = new(fileVersionInfo.FileMajorPart, CefSharpHelper.ChromiumWebBrowserType);
        }
    }

    /// <summary>
    /// Returns true only when no engine could be created; after any run, successful or not, it
    /// returns false with the outcome placed in responseContent.
    /// </summary>
    internal static bool RunJsSnippetTest(ContentControl responseContent, string jsCode, string[] scriptsUrls)
    {
        JavascriptResponse jsTestResponse = null;

        string jsErrorMsg = null;
        try
        {
            if (JsBrowserEngine == null)
                InitializeBrowserEngine();
            if (JsBrowserEngine == null)
                return true;

            jsTestResponse = JsBrowserEngine.RunScript(jsCode, new(), scriptsUrls);
        }
        catch (Exception ex)
        {
            jsErrorMsg = ex.Message;
        }

        if (jsTestResponse != null && jsTestResponse.Success && jsTestResponse.Result != null)
        {
            if (jsTestResponse.Result is ExpandoObject expando)
            {
                // An object with no properties leaves responseContent unchanged.
                if (expando.Any())
                {
                    var keyValuePairs = expando.Where(a => !string.IsNullOrEmpty(a.Key)).ToArray();
                    var responsePanel = new StackPanel { Orientation = Orientation.Vertical };
                    foreach (var keyValue in keyValuePairs)
                    {
                        var keyValueTb = new TextBlock { Text = $"VarName '{keyValue.Key}': {keyValue.Value}", Margin = new Thickness(0, 0, 0, 3) };
                        responsePanel.Children.Add(keyValueTb);
                    }

                    responseContent.Content = responsePanel;
                }
            }
            else if (jsTestResponse.Result is string)
            {
                var resultTb = new TextBlock { Text = jsTestResponse.Result.ToString(), Margin = new Thickness(0, 0, 0, 3), TextWrapping = TextWrapping.Wrap };
                responseContent.Content = resultTb;
            }
            else
            {
                // Other result types are shown as the JSON of the whole response.
                var resultTb = new TextBlock { Text = "Not supported return type. JSON string: " + JsonConvert.SerializeObject(jsTestResponse), Margin = new Thickness(0, 0, 0, 3), TextWrapping = TextWrapping.Wrap };
                responseContent.Content = resultTb;
            }
        }
        else
        {
            var responseResultMessage = jsTestResponse != null && jsTestResponse.Result == null ? "Response result object is NULL." : string.Empty;
            var exceptionMessage = jsTestResponse?.Message ?? jsErrorMsg;

            if (string.IsNullOrEmpty(exceptionMessage))
                exceptionMessage = responseResultMessage;
            else
                exceptionMessage = exceptionMessage + Environment.NewLine + responseResultMessage;

            var errorMsg = new TextBlock { Text = "JS snippet evaluation failed: " + exceptionMessage, Margin = new Thickness(0, 0, 0, 3), TextWrapping = TextWrapping.Wrap };
            responseContent.Content = errorMsg;
        }

        return false;
    }

    private static Dictionary<string, string> Normalize(Dictionary<string, string> variableVsdValue) => variableVsdValue?.ToDictionary(a => ReplaceInvalidCharactersIfAny(a.Key), a => a.Value);

    /// <summary>
    /// Rewrites a key into a usable variable name: a leading digit gets an underscore prefix and
    /// every character other than letters, digits and underscore becomes one, so '1st-name' becomes
    /// '_1st_name'. Blank keys pass through and RunScript later skips them.
    /// </summary>
    private static string ReplaceInvalidCharactersIfAny(string variableName)
    {
        if (string.IsNullOrWhiteSpace(variableName))
            return variableName;

        // Check if the first character is a digit - allowed not valid naming convention...
        if (Regex.IsMatch(variableName, @"^\d"))
            variableName = "_" + variableName;

        // Check for invalid characters
        return Regex.Replace(variableName, @"[^a-zA-Z0-9_]", "_");
    }
}
