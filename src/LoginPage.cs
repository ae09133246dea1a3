/*
 * Builds the login form in an AbsoluteLayout whose texts come from Configurazione_lingua tables
 * indexed by App.Current.Language. A click on the button first checks that both entries are
 * non-empty. It then copies the credentials into App.Current, and also into Application.Properties
 * with an IsLoggedIn flag when the switch is on. Finally it saves the properties and hands control
 * to ILoginManager.ShowMainPage. Most children use fully proportional bounds, so the form scales
 * with the screen height.
 */
using System;

using Xamarin.Forms;
using System.Diagnostics;

namespace namespaceapp.cloud
{
    public class LoginPage : ContentPage
    {
        Entry username;
        Entry password;

        public LoginPage(ILoginManager ilm)
        {
            // Vertical position for the switch label; it stays 0 on UWP and any other platform,
            // which puts that label at the top.
            double position = 0;

            AbsoluteLayout layout = new AbsoluteLayout();

            // Background for the two entries: WhiteSmoke unless the platform is iOS or Android.
            Color tratteggio = Color.WhiteSmoke;

            layout.BackgroundColor = Color.White;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // On iOS the whole layout is shifted down by 20 units.
                    layout.Padding = new Thickness(0, 20, 0, 0);
                    tratteggio = Color.LightYellow;
                    break;
                case Device.Android:
                    tratteggio = Color.LightYellow;
                    break;
                case Device.UWP:
                    break;
            }

            BoxView Header = new BoxView
            {
                HeightRequest = 50,
                Color = Color.Black,
                VerticalOptions = LayoutOptions.Start
            };

            // With WidthProportional only the width (1) is a fraction, so the header spans the
            // full layout width while x, y and its 50-unit height stay absolute.
            AbsoluteLayout.SetLayoutBounds(Header, new Rectangle(0, 0, 1, 50));
            AbsoluteLayout.SetLayoutFlags(Header, AbsoluteLayoutFlags.WidthProportional);

            Label txtheader = new Label
            {
                Text = Configurazione_lingua.venditore + " Cloud",
                FontSize = 20,
                TextColor = Color.Gray,
            };

            // x = 50 is absolute and clears the 32-wide logo placed at x = 9 (9 + 32 = 41).
            AbsoluteLayout.SetLayoutBounds(txtheader, new Rectangle(50,10, 1, 50));
            AbsoluteLayout.SetLayoutFlags(txtheader, AbsoluteLayoutFlags.WidthProportional);

            // Image Logo
            Image logo = new Image
            {
                Source = ImageSource.FromFile("Icon.png")
            };

            // Flags None keep all four values absolute: a 32×32 square at (9, 9) on top of the
            // header.
            AbsoluteLayout.SetLayoutBounds(logo, new Rectangle(9, 9, 32, 32));
            AbsoluteLayout.SetLayoutFlags(logo, AbsoluteLayoutFlags.None);

            Label inserimento_username = new Label
            {
                Text = Configurazione_lingua.richiesta_email_password[App.Current.Language],               
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = 20
            };

            // With All flags, x = 0.5 centers the child: on a 400-wide layout the width is 0.9 ×
            // 400 = 360 and x = (400 − 360) × 0.5 = 20.
            AbsoluteLayout.SetLayoutBounds(inserimento_username, new Rectangle(0.5, 0.2, 0.9, 0.3));
            AbsoluteLayout.SetLayoutFlags(inserimento_username, AbsoluteLayoutFlags.All);

            username = new Entry
            {
                Text = "",                
                Placeholder = Configurazione_lingua.username[App.Current.Language],                
                PlaceholderColor = Color.LightGray,                
                BackgroundColor = tratteggio
            };

            AbsoluteLayout.SetLayoutBounds(username, new Rectangle(0.5, 0.4, 0.9, 0.08));
            AbsoluteLayout.SetLayoutFlags(username, AbsoluteLayoutFlags.All);

            Label labusername = new Label
            {
                Text = Configurazione_lingua.username[App.Current.Language], 
            };

            // The caption at 0.365 sits just above the username entry at 0.4; the password pair at
            // 0.57 and 0.6 is laid out the same way.
            AbsoluteLayout.SetLayoutBounds(labusername, new Rectangle(0.5, 0.365, 0.9, 0.1));
            AbsoluteLayout.SetLayoutFlags(labusername, AbsoluteLayoutFlags.All);

            password = new Entry
            {
                Text = "",
                Placeholder = Configurazione_lingua.password[App.Current.Language],
                PlaceholderColor = Color.LightGray,
                IsPassword = true,
                BackgroundColor = tratteggio
            };

            AbsoluteLayout.SetLayoutBounds(password, new Rectangle(0.5, 0.6, 0.9, 0.08));
            AbsoluteLayout.SetLayoutFlags(password, AbsoluteLayoutFlags.All);

            Label labpassword = new Label
            {
                Text = Configurazione_lingua.password[App.Current.Language], 
            };

            AbsoluteLayout.SetLayoutBounds(labpassword, new Rectangle(0.5, 0.57, 0.9, 0.1));
            AbsoluteLayout.SetLayoutFlags(labpassword, AbsoluteLayoutFlags.All);

            // Setting Ricordami 

            var ricordami = new Xamarin.Forms.Switch
            {
                HorizontalOptions = LayoutOptions.Start
            };

            AbsoluteLayout.SetLayoutBounds(ricordami, new Rectangle(0.2, 0.76, 0.8, 0.1));
            AbsoluteLayout.SetLayoutFlags(ricordami, AbsoluteLayoutFlags.All);

            Label ricordami_label = new Label
            {
                Text = Configurazione_lingua.ricordami[App.Current.Language],                
            };

            // Only iOS and Android override position, so the label lines up beside the switch at
            // 0.76 on those two platforms.
            if (Device.RuntimePlatform == Device.iOS)
            {
                position = 0.77;
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                position = 0.8;
            }

            AbsoluteLayout.SetLayoutBounds(ricordami_label, new Rectangle(0.6, position, 0.6, 0.1));
            AbsoluteLayout.SetLayoutFlags(ricordami_label, AbsoluteLayoutFlags.All);

            // Setting Button

            var button = new Button
            {
                Text = Configurazione_lingua.accedi[App.Current.Language],
                BackgroundColor = Color.Orange,
                TextColor = Color.White
            };

            AbsoluteLayout.SetLayoutBounds(button, new Rectangle(0.5, 0.9, 0.9, 0.1));
            AbsoluteLayout.SetLayoutFlags(button, AbsoluteLayoutFlags.All);

            // The lambda reads the entries and the switch when it is clicked, not when the page is
            // built.
            button.Clicked += (sender, e) => {
                // validate user here!
                if (String.IsNullOrEmpty(username.Text) || String.IsNullOrEmpty(password.Text))
                {
                    DisplayAlert(Configurazione_lingua.validation_error[App.Current.Language], Configurazione_lingua.username_password_required[App.Current.Language], Configurazione_lingua.riprovare[App.Current.Language]);
                }
                else
                {
                    // When the switch is off, nothing in Properties is written or cleared, so
                    // credentials saved by an earlier login stay stored.
                    if (ricordami.IsToggled == true)
                    {
                        // scrivo primo avvio nelle properties
                        App.Current.Properties["IsLoggedIn"] = true;
                        App.Current.Properties["username"] = username.Text;
                        App.Current.Properties["password"] = password.Text;
                    }

                    //scrivo username e psw in globalvariable
                    App.Current.UserName = username.Text;
                    // These App.Current fields are set whether or not the switch is on; Webpage1's
                    // constructor reads them to send the login request.
                    App.Current.Password = password.Text;

                    //applico
                    App.Current.SavePropertiesAsync();

                    // visualizzo mainpage
                    ilm.ShowMainPage();
                }
            };

            /////IMPORTANTE
            ////NEL layout#.Children.Add l'ORDINE CONTA!!!!
            layout.Children.Add(Header);
            // AbsoluteLayout draws later children on top, so the header text and logo must come
            // after the black header box to stay visible.
            layout.Children.Add(txtheader);
            layout.Children.Add(logo);
            layout.Children.Add(inserimento_username);
            layout.Children.Add(labusername);
            layout.Children.Add(username);            
            layout.Children.Add(labpassword);
            layout.Children.Add(password);
            layout.Children.Add(ricordami);
            layout.Children.Add(ricordami_label);
            layout.Children.Add(button);

            // The page shows nothing until Content is assigned the finished layout.
            Content = layout;
        }    
    }
}
