// Stand-in for an Android device: starts the app's MainLauncher activity as Android does, prints
// the shown page whenever it changes (one numbered line a visible view) and each alert, which it
// closes with its button as a user would, and reads a user's input from standard input:
// "N text" types into entry N, "N" taps button N or flips switch N, "open URL" makes the shown
// web view navigate there as a followed link would. End of input stops it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

var gate = new object();
var views = new List<View>();
string printed = null;

void Collect(Element element, List<string> lines)
{
    if (element is VisualElement visual && !visual.IsVisible)
        return;
    string line = element switch
    {
        Label label => "label: " + label.Text,
        Entry entry => $"entry [{entry.Placeholder}]: " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text),
        Switch toggle => "switch: " + (toggle.IsToggled ? "on" : "off"),
        Button button => "button: " + button.Text,
        Image image => "image: " + (image.Source as FileImageSource)?.File,
        ActivityIndicator => "loading...",
        WebView webView => "web view: " + (webView.Source as UrlWebViewSource)?.Url,
        _ => null
    };
    if (line != null)
    {
        views.Add((View)element);
        lines.Add($"{views.Count} {line}");
    }
    foreach (var child in ((IElementController)element).LogicalChildren)
        Collect(child, lines);
}

void Print()
{
    var page = Application.Current?.MainPage;
    if (page is CarouselPage carousel)
        page = carousel.CurrentPage;
    if (page == null)
        return;
    views.Clear();
    var lines = new List<string> { $"== {page.GetType().Name} ==" };
    Collect(page, lines);
    var text = string.Join(Environment.NewLine, lines);
    if (text != printed)
        Console.WriteLine(printed = text);
}

FormsAppCompatActivity.Changed += shown =>
{
    lock (gate)
    {
        if (shown is AlertArguments alert)
        {
            Console.WriteLine($"!! {alert.Title}: {alert.Message} [{alert.Cancel}]");
            alert.SetResult(false);
        }
        else
            Print();
    }
};

Activity.StartMainLauncher(typeof(namespaceapp.cloud.Droid.MainActivity).Assembly);

string input;
while ((input = Console.ReadLine()) != null)
{
    lock (gate)
    {
        var words = input.Trim().Split(' ', 2);
        int.TryParse(words[0], out int n);
        var view = n > 0 && n <= views.Count ? views[n - 1] : null;
        if (words[0] == "open" && words.Length == 2 && views.OfType<WebView>().FirstOrDefault() is WebView webView)
            FormsAppCompatActivity.Navigate(webView, words[1]);
        else if (view is Entry entry && words.Length == 2)
            entry.Text = words[1];
        else if (view is Button button && words.Length == 1)
            button.SendClicked();
        else if (view is Switch toggle && words.Length == 1)
            toggle.IsToggled = !toggle.IsToggled;
        else
            Console.WriteLine("? type \"N text\" into entry N, \"N\" to tap button N or flip switch N, \"open URL\" in the web view");
        Print();
    }
}
