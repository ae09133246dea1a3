// Stand-in for Xamarin.Forms' Android platform, which needs an Android SDK: Forms.Init does the
// platform's part for the real Xamarin.Forms, and FormsAppCompatActivity shows the app: it follows
// the shown pages and the views that turn visible, answers their alerts through Changed, loads their
// web views and gives each view that has a registered renderer its renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatform();
            DependencyService.Register<ISystemResourcesProvider, AndroidPlatform>();
            DependencyService.Register<IDeserializer, AndroidPlatform>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    /// <summary>
    /// The platform services, system resources and property store of an Android device. The
    /// properties are kept in the file that FORMS_PROPERTY_STORE names, else in the app's folder
    /// of the user's local data.
    /// </summary>
    class AndroidPlatform : IPlatformServices, ISystemResourcesProvider, IDeserializer
    {
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        static string StorePath => Environment.GetEnvironmentVariable("FORMS_PROPERTY_STORE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.Current.GetType().Namespace, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(StorePath))
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
            using (var stream = File.OpenRead(StorePath))
                return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            using (var stream = File.Create(StorePath))
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The real Android platform fills the system resources with its built-in styles; this stub
        /// returns an empty dictionary.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public string RuntimePlatform => Device.Android;
        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        /// <summary>
        /// Xamarin.Forms on Android posts the action to the main looper; this stub runs it at once
        /// on the calling thread, and IsInvokeRequired is always false.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Every named size gives 14 here, where the real platform gives a size per NamedSize
        /// value.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        /// <summary>
        /// Tickers, timers, hashes, streams, isolated storage and opening URIs throw
        /// NotSupportedException in this stub; the real platform implements them.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : global::Android.Views.View
    {
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }
    }

    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// Raised with the AlertArguments of each alert that a page shows (whoever shows it to the
        /// user answers it with SetResult), and with the app's MainPage whenever what is shown changes.
        /// </summary>
        public static event Action<object> Changed;

        static readonly HashSet<Element> shown = new HashSet<Element>();
        static Application application;

        static FormsAppCompatActivity()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(shown, Page.AlertSignalName, (page, alert) => Changed?.Invoke(alert));
        }

        protected void LoadApplication(Application app)
        {
            application = app;
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show();
            };
            app.DescendantAdded += (sender, e) => Show();
            Show();
        }

        static void Show()
        {
            Follow(application.MainPage);
            Changed?.Invoke(application.MainPage);
        }

        static void Follow(Element element)
        {
            bool added;
            lock (shown)
                added = shown.Add(element);
            if (added)
            {
                if (element is Page page)
                    page.IsPlatformEnabled = true;
                element.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(VisualElement.IsVisible) && ((VisualElement)sender).IsVisible)
                        Changed?.Invoke(application.MainPage);
                };
                if (element is WebView webView && webView.Source is UrlWebViewSource source)
                    Task.Run(() => Navigate(webView, source.Url));
                var renderer = Registrar.Registered.GetHandlerType(element.GetType());
                if (renderer != null)
                    ((IVisualElementRenderer)Activator.CreateInstance(renderer)).SetElement((VisualElement)element);
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Follow(child);
        }

        /// <summary>
        /// Loads url in a shown web view as Android's web view does: Navigating, then the view's
        /// Source follows the URL and Navigated reports the new page.
        /// </summary>
        public static void Navigate(WebView webView, string url)
        {
            // Unlike Android's web view, this stub changes Source even when a Navigating handler
            // sets Cancel, fetches no page and always reports Success.
            webView.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webView.Source, url));
            webView.Source = url;
            webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webView.Source, url, WebNavigationResult.Success));
            Changed?.Invoke(application.MainPage);
        }
    }
}
