using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Interop;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SmartButtons.JsRuntime
{
    /// <summary>
    /// What a JS snippet gave back: its result (an object's fields as an ExpandoObject, or a value) or the error.
    /// </summary>
    internal class JavascriptResponse
    {
        public bool Success { get; set; }
        public object Result { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Runs JS snippets in a WebView2 browser that is never shown (its window is a message-only window).
    /// </summary>
    internal class HeadlessWebView2JsExecutor : IDisposable
    {
        private HwndSource _hostWindow;
        private CoreWebView2Controller _controller;

        internal async Task InitializeAsync()
        {
            _hostWindow = new HwndSource(new HwndSourceParameters("SmartButtonsJs") { ParentWindow = new IntPtr(-3), WindowStyle = 0 });
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync().ConfigureAwait(true);
            _controller = await environment.CreateCoreWebView2ControllerAsync(_hostWindow.Handle).ConfigureAwait(true);
            _controller.IsVisible = false;
        }

        /// <summary>
        /// Loads the script files, declares the script's variables as JS constants and runs the code as a function body.
        /// </summary>
        internal async Task<JavascriptResponse> RunScriptAsync(string jsCode, Dictionary<string, string> variables, string[] scriptsToLoad)
        {
            CoreWebView2 webView = _controller.CoreWebView2;
            foreach (string url in scriptsToLoad ?? new string[0])
            {
                await webView.ExecuteScriptAsync(
                    "new Promise(function(r){var s=document.createElement('script');s.src=" + JsonConvert.SerializeObject(url) + ";s.onload=r;s.onerror=r;document.head.appendChild(s);})");
            }

            string declarations = string.Concat((variables ?? new Dictionary<string, string>()).Where(v => !string.IsNullOrEmpty(v.Key))
                .Select(v => "const " + v.Key + "=" + JsonConvert.SerializeObject(v.Value) + ";"));
            string json = await webView.ExecuteScriptAsync(
                "(function(){try{" + declarations + "return {ok:true,value:(function(){" + jsCode + "\n})()};}catch(e){return {ok:false,value:String(e)};}})()");
            var reply = JsonConvert.DeserializeObject<ExpandoObject>(json, new ExpandoObjectConverter()) as IDictionary<string, object>;
            bool ok = reply != null && reply.TryGetValue("ok", out object okValue) && okValue is bool b && b;
            object value = reply != null && reply.TryGetValue("value", out object v2) ? v2 : null;
            return ok ? new JavascriptResponse { Success = true, Result = value } : new JavascriptResponse { Success = false, Message = value?.ToString() };
        }

        public void Dispose()
        {
            _controller?.Close();
            _hostWindow?.Dispose();
        }
    }
}
