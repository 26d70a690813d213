/*
 * Hosts an off-screen Chromium browser and runs JavaScript snippets in it. The constructor builds
 * settings and a disk-cached request context, creates the browser from a type supplied at runtime,
 * registers a callback object and blocks until the browser is initialized. RunScript loads a
 * generated page holding variable declarations, a script-loading helper and script tags, waits on
 * the shared reset event for the load to finish, then evaluates the code inside a function wrapper
 * and returns the engine's response or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;
using Newtonsoft.Json;
using SmartButtons.Classes;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.CefSharp;

public class BrowserEngine
{
    #region Readonly

    /// <summary>
    /// Starts unset; PageLoadingStateChanged sets it when a load finishes and RunScript resets it
    /// after each wait, so every run waits for its own page load.
    /// </summary>
    private readonly ManualResetEvent _manualResetEvent = new ManualResetEvent(false);

    #endregion

    #region Private Fields

    /// <summary>
    /// Major CefSharp version; 88 or above selects the newer BrowserSettings constructor and
    /// promise-based evaluation. Stays 0 when the constructor returns early.
    /// </summary>
    private readonly int _offscreenVersion;
    #endregion

    #region Constructors

    public BrowserEngine(int offscreenVersion, Type offScreenBrowserType)
    {
        if (offScreenBrowserType == null)
            return;

        _offscreenVersion = offscreenVersion;
        var settings = _offscreenVersion < 88 ? new BrowserSettings() : (BrowserSettings)Activator.CreateInstance(typeof(BrowserSettings), new object[] { false });
        settings.LocalStorage = CefState.Enabled;
        settings.ApplicationCache = CefState.Enabled;
        settings.Databases = CefState.Enabled;

        RequestContext = new RequestContext(new RequestContextSettings
        {
            CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"CefSharp\Cache"),
            PersistSessionCookies = true,
            PersistUserPreferences = true
        });

        // Created by reflection with an empty address, the settings, the context and a true flag;
        // a type that is not an IWebBrowser leaves Browser null.
        Browser = Activator.CreateInstance(offScreenBrowserType, new object[] { "", settings, RequestContext, true }) as IWebBrowser;

        // register javascript callback object
        var callbackObjectForJs = new CallbackObjectForJsSnippet();
        // Registered synchronously under the same name the generated page binds with
        // CefSharp.BindObjectAsync; the two names must match.
        Browser?.JavascriptObjectRepository.Register("smartpointTerminal", callbackObjectForJs, isAsync: false, options: BindingOptions.DefaultBinder);
        PageInitialize();
    }
    #endregion

    #region Public Properties

    public IWebBrowser Browser { get; }

    public RequestContext RequestContext { get; }

    #endregion

    public JavascriptResponse RunScript(string jsCode, Dictionary<string, string> variablesDictionary, string[] scriptToLoad)
    {
        JavascriptResponse result = null;
        try
        {
            // Lets the handler signal _manualResetEvent once the LoadHtml call below finishes.
            Browser.LoadingStateChanged += PageLoadingStateChanged;

            if (Browser.IsBrowserInitialized)
            {
                var scriptsToLoaded = new List<string>();
                try
                {
                    // Each <script>…</script> block in the snippet goes into scriptsToLoaded,
                    // taken from last to first by index, so the Reverse below restores document
                    // order.
                    foreach (Match match in Regex.Matches(jsCode, @"<script\b[^>]*>([\s\S]*?)<\/script>", RegexOptions.IgnoreCase).Cast<Match>().Where(match => match.Success).ToList().Where(a => a.Success).OrderByDescending(a => a.Index))
                    {
                        scriptsToLoaded.Add(match.Value);
                        jsCode = match.Replace(jsCode, string.Empty);
                    }

                    scriptsToLoaded.Reverse();
                    if (scriptToLoad != null && scriptToLoad.Any())
                    {
                        // Extra URLs become src script tags after the extracted ones; Distinct
                        // drops exact duplicate tags, such as the same URL passed twice.
                        scriptsToLoaded.AddRange(scriptToLoad.Select(a => $"<script type=\"text/javascript\" src=\"{a}\"></script>"));
                        scriptsToLoaded = scriptsToLoaded.Distinct().ToList();
                    }
                }
                catch (Exception ex)
                {
                    UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons message", new() { "Loading <script> failed:", ex.Message }, MessageBoxImage.Warning);
                }

                var windowVariables = variablesDictionary.Where(a => !string.IsNullOrWhiteSpace(a.Key)).Select(a => "var " + a.Key + " = " + JsonConvert.SerializeObject(a.Value ?? string.Empty, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml }) + ";").ToArray<string>();
                var windowScripts = windowVariables.Any() ? "<script>" + string.Join(Environment.NewLine, windowVariables) + "</script>" : string.Empty;
                var headScripts = string.Join(string.Empty, scriptsToLoaded);
                // Order matters: the callback object is bound first, then variables, the
                // loadScripts helper and script tags, so later scripts can use what came before.
                var initialHtml = "<html><head><script>CefSharp.BindObjectAsync('smartpointTerminal');</script>" + windowScripts + LoadScriptHelper + headScripts + "</head><body/></html>";
                Browser.LoadHtml(initialHtml, "https://www.vendor.example/");

                // Waits up to five seconds for the load; on timeout isInitialized is false and
                // null is returned.
                var isInitialized = _manualResetEvent.WaitOne(TimeSpan.FromSeconds(5));
                _manualResetEvent.Reset();

                if (isInitialized)
                {
                    var extensionMethod = "EvaluateScriptAsync";

                    if (_offscreenVersion >= 88)
                    {
                        // The promise-based evaluation needs an explicit return, so return 5;
                        // becomes return (function(){return 5;})();.
                        jsCode = $"return (function(){{{jsCode}}})();";
                        extensionMethod = "EvaluateScriptAsPromiseAsync";
                    }
                    else
                    {
                        jsCode = $"(function(){{{jsCode}}})();";
                    }

                    // The method is looked up by name and signature at runtime, so an absent
                    // method or a non-Task result yields null; task.Result blocks until evaluation
                    // ends or the 120-second timeout passes.
                    result = typeof(WebBrowserExtensions)
                    .GetMethod(extensionMethod, new[] { typeof(IWebBrowser), typeof(string), typeof(TimeSpan) })
                    ?.Invoke(null, new object[] { Browser, jsCode, TimeSpan.FromSeconds(120) }) is Task<JavascriptResponse> task
                    ? task.Result
                    : null;

                    return result;
                }
            }
        }
        catch (ObjectDisposedException)
        {
        }

        Browser.LoadingStateChanged -= PageLoadingStateChanged;
        return result;
    }

    #region Private Methods

    private void PageLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
    {
        if (!e.IsLoading)
            _manualResetEvent.Set();
    }

    private void PageInitialize()
    {
        // Blocks the constructor, with no timeout, until the browser reports it is initialized.
        SpinWait.SpinUntil(() => Browser.IsBrowserInitialized);
    }
    #endregion

    /// <summary>
    /// loadScripts(urls, callback) takes one URL or an array, injects a script tag per URL and
    /// calls callback with the URLs once all have loaded; it returns silently when callback is not
    /// a function and passes an error text when urls is empty or of another type.
    /// </summary>
    private const string LoadScriptHelper = @"<script>
                        function asyncLoadScriptFromUrl(url) {
                            return new Promise(function(resolve, reject) {
                                var script = document.createElement('script')
		                        script.type = 'text/javascript';
		                        script.onload = function(){
			                        return resolve(url);
		                        };
		                        script.src = url;
		                        document.getElementsByTagName('head')[0].appendChild(script);
                            });
                        }
                        function loadScripts(scriptsToLoaded, callback){
	                        var argType = typeof scriptsToLoaded;
	                        var callbackIsFunction = callback && {}.toString.call(callback) === '[object Function]';
	                        if(!callbackIsFunction)
		                        return;
	                        if(!scriptsToLoaded || !(argType === 'string' || argType === 'object')) {	
		                        callback('parameter [scriptsToLoaded] is null or empty!');
		                        return;	
	                        }
	                        if(argType === 'string'){
		                        scriptsToLoaded = [scriptsToLoaded];
	                        }
	                        var promises = [];
	                        for (i = 0; i < scriptsToLoaded.length; i++) {
	                          promises.push(asyncLoadScriptFromUrl(scriptsToLoaded[i]));
	                        }
	                        Promise.all(promises).then(function AcceptHandler(results) {
		                        callback(results);
	                        }, function ErrorHandler(error) {
		                        alert(error);
	                        });
                        }
                        </script>";
}
