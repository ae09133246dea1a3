using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using namespaceapp.cloud;
using namespaceapp.cloud.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The app as MainActivity joins it, on the stand-in Android host; the portal is the stand-in
// portal on a free loopback port, reached through the proxy setting.
public class AppTests : IDisposable
{
    const string Home = "http://cloud-portal.example:8080/Cloud/Home?Username=mario&Locale=en";
    static readonly string Store = Path.Combine(Path.GetTempPath(), "namespaceapp.cloud.tests.forms");
    /// <summary>
    /// The OS picks this port and it is released at once, so proxy requests to it are normally
    /// refused; one test looks for the number in the alert.
    /// </summary>
    static readonly int ClosedPort = FreePort();
    /// <summary>
    /// Lazy, so the portal starts only at the first UsePortal call and then serves every later
    /// test.
    /// </summary>
    static readonly Lazy<int> PortalPort = new Lazy<int>(StartPortal);
    readonly List<AlertArguments> alerts = new List<AlertArguments>();

    public AppTests()
    {
        Environment.SetEnvironmentVariable("FORMS_PROPERTY_STORE", Store);
        File.Delete(Store);
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ClosedPort);
        FormsAppCompatActivity.Changed += OnChanged;
    }

    /// <summary>
    /// Changed is static, so without this a finished test would keep collecting and answering later
    /// tests' alerts.
    /// </summary>
    public void Dispose() => FormsAppCompatActivity.Changed -= OnChanged;

    void OnChanged(object shown)
    {
        if (shown is AlertArguments alert)
        {
            lock (alerts)
                alerts.Add(alert);
            // Answers the alert as its cancel button would, so the page's code can go on.
            alert.SetResult(false);
        }
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static int StartPortal()
    {
        int port = FreePort();
        var args = new[] { "--urls", "http://127.0.0.1:" + port };
        // The portal's program blocks in app.Run, so it runs on the thread pool; --urls reaches it
        // as app.Configuration["urls"].
        Task.Run(() => Assembly.Load("CloudPortal").EntryPoint.Invoke(null, new object[] { args }));
        Until(() => { try { new TcpClient("127.0.0.1", port).Dispose(); return true; } catch (SocketException) { return false; } });
        return port;
    }

    static void UsePortal() => HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + PortalPort.Value);

    /// <summary>
    /// Checks every 50 ms and fails the test once 15000 ms pass; a condition that first holds on
    /// the fourth check returns after three sleeps.
    /// </summary>
    static void Until(Func<bool> condition)
    {
        for (var waited = 0; !condition(); waited += 50)
        {
            Assert.True(waited < 15000, "timed out");
            Thread.Sleep(50);
        }
    }

    static IEnumerable<Element> All(Element element) =>
        new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

    // Android's main thread has no context that an await returns to, unlike the test runner's.
    static App Start(string language = "en")
    {
        SynchronizationContext.SetSynchronizationContext(null);
        CultureInfo.CurrentUICulture = new CultureInfo(language);
        Activity.Start(typeof(MainActivity));
        return App.Current;
    }

    static void LogIn(string user, string password, bool remember)
    {
        // The login page is the LoginModalPage's first child; in tree order its first entry takes
        // the user name, the second the password.
        var page = ((LoginModalPage)App.Current.MainPage).Children[0];
        var entries = All(page).OfType<Entry>().ToArray();
        entries[0].Text = user;
        entries[1].Text = password;
        All(page).OfType<Switch>().Single().IsToggled = remember;
        All(page).OfType<Button>().Single().SendClicked();
    }

    static WebView ShownWebView(string url)
    {
        WebView webView = null;
        // Waits for the first web view to be visible on url, then requires the loading indicator
        // to be hidden.
        Until(() => (webView = All(App.Current.MainPage).OfType<WebView>().FirstOrDefault()) != null
            && webView.IsVisible && ((UrlWebViewSource)webView.Source).Url == url);
        Assert.False(All(App.Current.MainPage).OfType<ActivityIndicator>().Single().IsVisible);
        return webView;
    }

    AlertArguments Alert(string title, Func<string, bool> message)
    {
        AlertArguments alert = null;
        // Changed may come from any thread, so reads share the lock; matched alerts stay listed,
        // and the first match wins.
        Until(() => { lock (alerts) return (alert = alerts.FirstOrDefault(a => a.Title == title && message(a.Message))) != null; });
        return alert;
    }

    [Fact]
    public void StartFromLauncherShowsLoginOrRememberedPortalPage()
    {
        SynchronizationContext.SetSynchronizationContext(null);
        var before = App.Current;
        Activity.StartMainLauncher(typeof(MainActivity).Assembly);
        Until(() => App.Current != before && App.Current.MainPage != null);
        Assert.IsType<LoginPage>(Assert.IsType<LoginModalPage>(App.Current.MainPage).Children.Single());

        before = App.Current;
        // With IsLoggedIn saved, the next launch skips the login page.
        before.Properties["IsLoggedIn"] = true;
        before.SavePropertiesAsync().Wait();
        Activity.StartMainLauncher(typeof(MainActivity).Assembly);
        Until(() => App.Current != before && App.Current.MainPage != null);
        Assert.IsType<Webpage1>(App.Current.MainPage);
    }

    [Fact]
    public void LoginPageFollowsDeviceLanguage()
    {
        var page = ((LoginModalPage)Start("fr").MainPage).Children[0];
        Assert.Equal("Se connecter", All(page).OfType<Button>().Single().Text);
        Assert.Equal("nom d'utilisateur", All(page).OfType<Entry>().First().Placeholder);

        page = ((LoginModalPage)Start("ja").MainPage).Children[0];
        Assert.Equal("Login", All(page).OfType<Button>().Single().Text);
        Assert.Contains(All(page).OfType<Label>(), label => label.Text == "Enter your email and password to access");
    }

    [Fact]
    public void LoginWithEmptyFieldShowsValidationAlert()
    {
        var shown = Start().MainPage;
        LogIn("mario", "", true);
        var alert = Alert("Validation Error", message => message == "Username and Password are required");
        Assert.Equal("Re-try", alert.Cancel);
        Assert.Same(shown, App.Current.MainPage);
        // A fresh start reads the store, so empty Properties shows the failed attempt saved
        // nothing although remember was on.
        Assert.Empty(Start().Properties);
    }

    [Fact]
    public void LoginSavesCredentialsOnlyWhenRemembered()
    {
        Start();
        LogIn("mario", "rossi", true);
        Assert.IsType<Webpage1>(App.Current.MainPage);
        var app = Start();
        Assert.IsType<Webpage1>(app.MainPage);
        Assert.Equal(("mario", "rossi"), (app.UserName, app.Password));
        Assert.Equal(true, app.Properties["IsLoggedIn"]);

        File.Delete(Store);
        Start();
        LogIn("anna", "bianchi", false);
        Assert.IsType<Webpage1>(App.Current.MainPage);
        Assert.Equal("anna", App.Current.UserName);
        app = Start();
        Assert.IsType<LoginModalPage>(app.MainPage);
        Assert.Empty(app.Properties);
    }

    [Fact]
    public void PortalSignInOpensLocationOrLogsOutOnError()
    {
        UsePortal();
        Start();
        LogIn("mario", "rossi", false);
        ShownWebView(Home);

        Start();
        // Spaces, &, = and + in the password pass only if the posted form carries them to the
        // portal unchanged.
        LogIn("luca", "verde & blu=1+1", false);
        ShownWebView(Home.Replace("mario", "luca"));

        Start();
        // The portal redirects a wrong password to its Login page with an Error; the app then
        // alerts, returns to login and saves IsLoggedIn as false.
        LogIn("mario", "wrong", true);
        Assert.Equal("Ok", Alert("Alert", message => message == "Error Email/Password").Cancel);
        Until(() => App.Current.MainPage is LoginModalPage);
        Assert.Equal(false, Start().Properties["IsLoggedIn"]);
        Assert.Equal("", App.Current.UserName);
    }

    [Fact]
    public void UnreachablePortalShowsExceptionMessage()
    {
        // Without UsePortal the request goes to the closed proxy port, so the alert carries the
        // connection error.
        Start();
        LogIn("mario", "rossi", false);
        Alert("Alert", message => message.Contains("Connection refused") && message.Contains(ClosedPort.ToString()));
    }

    [Fact]
    public void PortalLinksRefreshOrLogOut()
    {
        UsePortal();
        Start();
        LogIn("mario", "rossi", true);
        var page = App.Current.MainPage;
        FormsAppCompatActivity.Navigate(ShownWebView(Home), "http://cloud-portal.example:8080/Cloud/refresh_page");
        Assert.Same(page, App.Current.MainPage); // the web view's Navigated waits without blocking
        Until(() => App.Current.MainPage != page);
        var webView = ShownWebView(Home);

        // Following logout returns to login, clears the credentials and leaves no saved login for
        // a fresh start.
        FormsAppCompatActivity.Navigate(webView, "http://cloud-portal.example:8080/Cloud/logout");
        Until(() => App.Current.MainPage is LoginModalPage);
        Assert.Equal(("", ""), (App.Current.UserName, App.Current.Password));
        Assert.IsType<LoginModalPage>(Start().MainPage);
    }

    [Fact]
    public void LoginMessageSelectsLoginPage()
    {
        var carousel = (LoginModalPage)Start().MainPage;
        carousel.SelectedItem = null;
        MessagingCenter.Send(new ContentPage(), "Login");
        Assert.Same(carousel.Children[0], carousel.SelectedItem);
    }

    [Fact]
    public void HybridWebViewRendersAsNativeWebView()
    {
        var app = Start();
        var hybrid = new HybridWebView { Uri = "http://cloud-portal.example:8080/Cloud/Home" };
        object sender = null;
        string url = null;
        hybrid.Navigated = (s, e) => { sender = s; url = e.Url; };
        app.MainPage = new ContentPage { Content = hybrid };

        var renderer = Assert.IsType<HybridWebViewRenderer>(sender);
        Assert.Equal(hybrid.Uri, url);
        var native = renderer.Control;
        Assert.True(native.Settings.JavaScriptEnabled);
        Assert.False(native.Settings.SupportZoom());
        Assert.Equal("iPhone", native.Settings.UserAgentString);
        Assert.Equal(hybrid.Uri, native.Url);
        Assert.IsType<HybridWebViewRenderer.MyWebViewClient>(native.WebViewClient);

        // Giving the renderer a new element makes it clean up the old one, which clears its
        // Navigated.
        renderer.SetElement(new HybridWebView { Uri = "http://cloud-portal.example:8080/Cloud/Other" });
        Assert.Null(hybrid.Navigated);
    }
}
