using System;

using Xamarin.Forms;

namespace namespaceapp.cloud
{
    /// <summary>
    /// A view that shows the page at Uri in the platform's own web view (see Droid/HybridWebViewRenderer).
    /// </summary>
    public class HybridWebView : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView), default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        /// <summary>
        /// Called by the renderer once the Uri is loaded.
        /// </summary>
        public EventHandler<WebNavigatedEventArgs> Navigated { get; set; }

        public void Cleanup()
        {
            Navigated = null;
        }
    }
}
