using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using SmartButtons.Classes;
using SmartButtons.Telemetry;
using Fenvato.Logging;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.CefSharp;

internal static class CefSharpHelper
{
    internal static readonly Version MinVersion = new Version(75, 1, 143, 0);

    /// <summary>
    /// Set by LoadCefSharpAssembly; stays null if the DLL or the embedded resource is missing.
    /// </summary>
    internal static Type ChromiumWebBrowserType;
    internal static string ExistingCefSharpVersionText;
    internal static Version
        ExistingCefSharpVersion => string.IsNullOrEmpty(ExistingCefSharpVersionText)
        ? Version.Parse("0.0.0.0")
        : Version.Parse(ExistingCefSharpVersionText);

    internal static Version
        CurrentCefSharpOffScreenVersion => ChromiumWebBrowserType?.Assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)
        .Cast<AssemblyFileVersionAttribute>().Select(attr => attr.Version).FirstOrDefault() is string cefOffScreenVersion
        ? Version.Parse(cefOffScreenVersion)
        : Version.Parse("0.0.0.0");

    /// <summary>
    /// Returns false when the installed version meets MinVersion; otherwise logs telemetry, shows
    /// an update message and returns true. isTest only drops the line about the current script.
    /// </summary>
    internal static bool CheckIfJsCodeCanBeExecutedAndShowMessage(bool isTest = false)
    {
        if (ExistingCefSharpVersion >= MinVersion)
            return false;

        SbTelemetryHelper.Instance.Log(TraceCustomEvent.EventType.Information, "Js Snippet Execution Check", new()
        {
            { "Success", false },
            { "ErrorMessage", "Old CefSharp dll version detected [" + ExistingCefSharpVersionText + "] or CefSharp dll is missing." },
            { "CefSharpVersion", ExistingCefSharpVersionText }
        });

        UIHelper.Instance.ShowMessageBox(
            "Contoso Smart Buttons message" + Environment.NewLine + Environment.NewLine +
            (isTest ? string.Empty : "Current script contains JsSnippet." + Environment.NewLine) +
            "To be able to execute this script you need to update Contoso Smartpoint App to latest version" + Environment.NewLine +
            "(9.1 or higher).", MessageBoxButton.OK, MessageBoxImage.Information);

        return true;
    }

    internal static void LoadCefSharpAssembly()
    {
        try
        {
            var installationFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? Helper.SearchSmartPointPath();
            var cefSharpPath = Path.Combine(installationFolder, "CefSharp.dll");
            if (!File.Exists(cefSharpPath))
                return;

            var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(cefSharpPath);
            ExistingCefSharpVersionText = fileVersionInfo.FileVersion;
            var majorVersion = fileVersionInfo.FileMajorPart;
            // The resource is chosen by major version: an 88.x CefSharp.dll selects
            // SmartButtons.CefSharp._88.CefSharp.OffScreen.dll. With no such resource the stream
            // is null, the byte array is empty, Assembly.Load throws and the catch logs it.
            var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("SmartButtons.CefSharp._{0}.CefSharp.OffScreen.dll", majorVersion));
            using var memoryStream = new MemoryStream();
            resourceStream?.CopyTo(memoryStream);
            var assemblyWithWebBrowser = Assembly.Load(memoryStream.ToArray());
            ChromiumWebBrowserType = assemblyWithWebBrowser.GetType("CefSharp.OffScreen.ChromiumWebBrowser", true, true);
        }
        catch (Exception ex)
        {
            Logger.Write($"Loading 'CefSharp.OffScreen.ChromiumWebBrowser' type from embedded assembly failed: {ex.Message}");
        }
    }
}
