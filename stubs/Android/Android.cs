// Stand-in for Android and AndroidX, which can't be had without an Android SDK: only the members
// that the Droid files call, under their names. An activity runs its lifecycle as Android runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Content
{
    public class Context
    {
    }

    public class Intent
    {
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
        }

        internal Type ActivityType { get; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public class PersistableBundle
    {
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Debug(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(tag + ": " + msg);
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
    }
}

namespace Android.Views
{
    public class View
    {
    }
}

namespace Android.Widget
{
    public class AbsoluteLayout : Android.Views.View
    {
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        bool supportZoom = true;

        public bool JavaScriptEnabled { get; set; }
        public string UserAgentString { get; set; }
        public void SetSupportZoom(bool support) { supportZoom = support; }
        public bool SupportZoom() { return supportZoom; }
    }

    /// <summary>
    /// Keeps its settings, the loaded URL and its client; no page is fetched.
    /// </summary>
    public class WebView : Android.Widget.AbsoluteLayout
    {
        public WebView(Android.Content.Context context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public WebViewClient WebViewClient { get; private set; }

        public void ClearHistory()
        {
        }

        public void LoadUrl(string url) { Url = url; }
        public void SetWebViewClient(WebViewClient client) { WebViewClient = client; }
    }

    public class WebViewClient
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label;
        public string Icon;
        public string Theme;
        public bool MainLauncher;
        public bool NoHistory;
        public Android.Content.PM.ScreenOrientation ScreenOrientation;
    }

    public class Activity : Android.Content.Context
    {
        /// <summary>
        /// Starts an activity as Android does: creates it, then OnCreate and OnResume.
        /// </summary>
        public static void Start(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.OnCreate(null);
            activity.OnResume();
        }

        /// <summary>
        /// The launcher's part: starts the app's activity marked MainLauncher.
        /// </summary>
        public static void StartMainLauncher(Assembly app)
        {
            Start(app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
        }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Android calls this one only for an activity that persists across reboots.
        /// </summary>
        public virtual void OnCreate(Android.OS.Bundle savedInstanceState, Android.OS.PersistableBundle persistentState)
        {
        }

        protected virtual void OnResume()
        {
        }

        public void StartActivity(Android.Content.Intent intent)
        {
            Start(intent.ActivityType);
        }

        /// <summary>
        /// Nothing of an activity stays running here, so there is nothing to end.
        /// </summary>
        public void Finish()
        {
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
