/*
 * Backs the shared HybridWebView with a native Android WebView. The first time an element is
 * attached, it creates and configures the native view. It calls Cleanup on any element being
 * detached. For a newly attached element it loads the element's Uri, installs a WebViewClient, and
 * invokes the element's Navigated delegate straight away with a success event.
 */
using System;

using Android.Webkit;
using Android.Widget;

using namespaceapp.cloud;
using namespaceapp.cloud.Droid;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly:ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]

namespace namespaceapp.cloud.Droid
{
    public class HybridWebViewRenderer: ViewRenderer<HybridWebView, Android.Webkit.WebView>
    {

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            // Control is null only on the first attach, so later element changes reuse the same
            // native view and keep its settings.
            if (Control == null)
            {
                Android.Webkit.WebView webView = new Android.Webkit.WebView(global::Xamarin.Forms.Forms.Context);

                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.SetSupportZoom(false);
                webView.Settings.UserAgentString = "iPhone";
                webView.ClearHistory();

                SetNativeControl(webView);
            }
            if (e.OldElement != null)
            {
                e.OldElement.Cleanup();
            }
            if (e.NewElement != null)
            {
                // Element already refers to the new element here because base.OnElementChanged has
                // run first.
                Control.LoadUrl(Element.Uri);

                // Installing any WebViewClient makes links open inside this WebView instead of
                // being handed to another app; both overrides only defer to the base class.
                Control.SetWebViewClient(new MyWebViewClient());

                // The event always reports NewPage and Success with an empty source, because it is
                // raised right after LoadUrl starts and not when the page finishes loading.
                WebNavigatedEventArgs we = new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource(), Element.Uri, WebNavigationResult.Success);

                if (Element.Navigated != null)
                {
                    Element.Navigated(this, we);
                }
            }
        }

        public class MyWebViewClient : Android.Webkit.WebViewClient
        {

            public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
            }
        }
    }
}
