/*
 * Logs in by posting App.Current's username, password and language as form data, then shows the
 * portal page. The constructor starts the post without waiting for it and shows a header, spinner
 * and footer placeholder. Automatic redirects are turned off, so the reply's Location header
 * decides what happens next. If it contains "Error", the page shows an alert and logs out;
 * otherwise OpenPage swaps the content for a WebView on that location. Every navigation in that
 * WebView toggles the spinner, and its URL is checked for "logout" and "refresh_page" to trigger
 * the matching App methods.
 */
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;

namespace namespaceapp.cloud
{
    public class Webpage1 : ContentPage
    {
        /// <summary>
        /// Static, so every Webpage1 instance shares these fields and each request overwrites them.
        /// </summary>
        private static string responseBody = string.Empty;
        private static string responseLocation = string.Empty;

        private Color colore_loading = Color.Orange;

        private void OpenPage(string url)
        {
            //PER EVITARE INTERFERENZE WEBVIEW
            double position = 0;

            // Top padding is 20 on iOS and 0 on every other platform.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    position = 20;
                    break;
                case Device.Android:
                    position = 0;
                    break;
                case Device.UWP:
                    position = 0;
                    break;
            }

            var Status = new ActivityIndicator { IsRunning = true, VerticalOptions = LayoutOptions.CenterAndExpand, Color = colore_loading, BindingContext = this };

            BoxView Header = new BoxView
            {
                HeightRequest = 50,
                Color = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };

            BoxView Footer = new BoxView
            {
                HeightRequest = 70,
                Color = Color.Black,
                VerticalOptions = LayoutOptions.End
            };

            // The WebView starts hidden, so only the spinner is visible until the first Navigated
            // event.
            var webView = new WebView
            {
                Source = new UrlWebViewSource { Url = url },
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            // Each new navigation hides the WebView and shows the spinner again until Navigated
            // fires.
            webView.Navigating += (sender, e) =>
            {
                webView.IsVisible = false;
                Status.IsVisible = true;
            };

            webView.Navigated += async (sender, e) =>
            {
                // Waits one second after each navigation before revealing the WebView.
                await Task.Delay(1000);

                // Once the first page arrives, the header and footer are hidden so the WebView
                // fills the stack.
                Header.IsVisible = false;
                Footer.IsVisible = false;
                Status.IsVisible = false;
                Status.IsRunning = false;

                webView.IsVisible = true;

                //INTERCETTO LOGOUT
                string navigatedUrl = e.Url;
                string find = "logout";
                // The match is a case-sensitive substring search anywhere in the URL, so a path
                // such as ".../Cloud/logout" gives an index ≥ 0; the two checks are independent,
                // so a URL containing both words triggers both actions.
                int result = navigatedUrl.IndexOf(find);

                if (result != -1)
                {
                    App.Current.Logout();
                }

                find = "refresh_page";

                result = navigatedUrl.IndexOf(find);

                if (result != -1)
                {
                    App.Current.Refresh_page();
                }
            };

            StackLayout stacklayout = new StackLayout
            {
                Padding = new Thickness(0, position, 0, 0),
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };

            stacklayout.Children.Add(Header);
            stacklayout.Children.Add(Status);
            stacklayout.Children.Add(webView);
            stacklayout.Children.Add(Footer);

            Content = stacklayout;
        }

        async void PostRequest(string url, string User, string Psw, string loc)
        {
            var content = new FormUrlEncodedContent(new Dictionary<string, string> {
            { "Username", User },
            { "Password", Psw },
            { "Locale", loc } });
            try
            {

                // Redirects are not followed, so the 3xx reply and its Location header reach the
                // code below.
                HttpClientHandler handler = new HttpClientHandler
                {
                    AllowAutoRedirect = false
                };

                using (var client = new HttpClient(handler))
                {
                    // A request that runs past 10 seconds throws, and the catch block shows the
                    // exception message.
                    client.Timeout = TimeSpan.FromSeconds(10);

                    client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (Linux; Android 6.0; Nexus 5 Build/MRA58N) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/59.0.3071.86 Mobile Safari/537.36");

                    using (var response = await client.PostAsync(url, content))
                    {
                        // A reply without Location, for example a plain 200, throws with a message
                        // like "200 OK"; the catch block shows that text.
                        responseLocation = (response.Headers.Location ?? throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase)).ToString();

                        using (HttpContent responseContent = response.Content)

                        {
                            responseBody = await responseContent.ReadAsStringAsync();

                            ///////INTERCETTO ERRORE LOGIN
                            string find = "Error";
                            // A redirect target containing "Error" is treated as a failed login.
                            int result = responseLocation.IndexOf(find);

                            if (result != -1)
                            {
                                // The alert is awaited, so Logout runs only after the user
                                // dismisses it.
                                await DisplayAlert(Configurazione_lingua.alert[App.Current.Language], Configurazione_lingua.errore_email_password[App.Current.Language], Configurazione_lingua.ok[App.Current.Language]);
                                App.Current.Logout();
                            }
                            else
                            {
                                // Content is replaced with the WebView page, which loads the
                                // redirect target.
                                OpenPage(response.Headers.Location.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the try block, including a timeout or a missing Location, ends up
                // in this one alert.
                await DisplayAlert(Configurazione_lingua.alert[App.Current.Language], ex.Message, Configurazione_lingua.ok[App.Current.Language]);
            }
        }

        public Webpage1()
        {
            // PostRequest returns to this constructor at its first incomplete await, so the
            // placeholder below is set as Content first and OpenPage replaces it later.
            PostRequest("http://cloud-portal.example:8080/Cloud/Login", App.Current.UserName, App.Current.Password, App.Current.SLanguage);

            //PER EVITARE INTERFERENZE WEBVIEW
            double position = 0;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    position = 20;
                    break;
                case Device.Android:
                    position = 0;
                    break;
                case Device.UWP:
                    position = 0;
                    break;
            }

            // The placeholder spinner runs until OpenPage or Logout replaces this page's content.
            var Status = new ActivityIndicator { IsRunning = true, VerticalOptions = LayoutOptions.CenterAndExpand, Color = colore_loading };

            BoxView Header = new BoxView
            {
                HeightRequest = 50,
                Color = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };

            BoxView Footer = new BoxView
            {
                HeightRequest = 70,
                Color = Color.Black,
                VerticalOptions = LayoutOptions.End
            };

            StackLayout stacklayout = new StackLayout
            {
                Padding = new Thickness(0, position, 0, 0),
                Spacing = 0
            };

            stacklayout.Children.Add(Header);
            stacklayout.Children.Add(Status);
            stacklayout.Children.Add(Footer);

            Content = stacklayout;
        }
    }
}
