using System;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// The audits' web view: CallBack runs each time a page has loaded successfully.
    /// </summary>
    public class CalifWebView : WebView
    {
        public Action CallBack { get; set; }

        public CalifWebView()
        {
            Navigated += (sender, e) =>
            {
                if (e.Result == WebNavigationResult.Success)
                    CallBack?.Invoke();
            };
        }
    }
}
