/*
 * Starts the app, choosing between a login carousel and the main web page from values kept in the
 * application's persisted Properties, and supplies localized UI strings. The App constructor
 * stores itself in the static Current, turns the device UI language into an index with
 * Configurazione_lingua.Indice_lingua, and restores the saved login state. It also hands itself to
 * LoginModalPage as its ILoginManager. Logout clears the stored credentials and returns to the
 * login carousel.
 */
using Xamarin.Forms;

using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;

namespace namespaceapp.cloud
{
    public class App : Application, ILoginManager
    {
        /// <summary>
        /// Declared but never assigned here; the App itself is what gets passed on as the
        /// ILoginManager.
        /// </summary>
        private static ILoginManager loginManager;            

        /// <summary>
        /// Set first thing in the constructor, so the later lines that read Properties through
        /// Current already see this instance.
        /// </summary>
        public static App Current;
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Index into the Configurazione_lingua string arrays; Indice_lingua only returns values
        /// from 0 to 8, all within the 11 entries each array holds.
        /// </summary>
        public UInt16 Language { get; set; }
        public string SLanguage { get; set; }

        public App()
        {
            Current = this;
            SLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            Language = Configurazione_lingua.Indice_lingua(SLanguage);
            // A missing key counts as logged out. A stored value that is not a bool would make
            // this cast throw.
            bool isLoggedIn = Current.Properties.ContainsKey("IsLoggedIn") ? (bool)Current.Properties["IsLoggedIn"] : false;
            // Missing credentials become empty strings, so UserName and Password are never null
            // after startup.
            Current.UserName = Current.Properties.ContainsKey("username") ? (string)Current.Properties["username"] : "";
            Current.Password = Current.Properties.ContainsKey("password") ? (string)Current.Properties["password"] : "";
            // The saved flag alone picks the first page; the stored username and password are not
            // checked here.
            if (isLoggedIn)
                MainPage = new Webpage1();
            else
                MainPage = new LoginModalPage(this);

        }

        /// <summary>
        /// Each call builds a fresh Webpage1, so nothing on the previous main page is kept.
        /// </summary>
        public void ShowMainPage()
        {
            MainPage = new Webpage1();
        }

        public void Logout()
        {
            // Overwrites the persisted keys rather than removing them, so the next startup finds
            // IsLoggedIn false and shows the login carousel.
            Current.Properties["IsLoggedIn"] = false;
            Current.Properties["username"] = "";
            Current.Properties["password"] = "";
            // Writes the cleared values to persistent storage; until it completes, only the
            // in-memory Properties reflect the logout.
            Current.SavePropertiesAsync();
            Current.UserName = "";
            Current.Password = "";
            // The App is passed again as the ILoginManager, so logging in from the new carousel
            // can reach ShowMainPage.
            MainPage = new LoginModalPage(this);
        }

        /// <summary>
        /// Same effect as ShowMainPage: the main page is rebuilt from scratch.
        /// </summary>
        public void Refresh_page()
        {
            MainPage = new Webpage1();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }


    /// <summary>
    /// In each array, position n holds the text for language index n. For example, "fr" gives 2, so
    /// riprovare[2] is "Réessayer" and accedi[2] is "Se connecter".
    /// </summary>
    class Configurazione_lingua
    {
        public static readonly string venditore = "Orvella";
        public static readonly string[] ok = new string[] { "Ok", "Ok", "Ok", "Ok", "Ok", "Ok", "Ok", "Ok", "Ok", "Ok", "Ok"};
        public static readonly string[] riprovare = new string[] { "Riprovare", "Re-try", "Réessayer", "Rever", "Re-try", "Re-try", "Re-try", "Re-try", "Re-try", "Re-try", "Re-try" };
        public static readonly string[] alert = new string[] { "Attenzione", "Alert", "Alerte", "Precaución", "Alert", "Alert", "Alert", "Alert", "Alert", "Alert", "Alert" };
        public static readonly string[] errore_email_password = new string[] { "Errore Email/Password", "Error Email/Password", "Erreur Email/Mot de passe", "Error Email / Contraseña", "Error Email/Password", "Error Email/Password", "Error Email/Password", "Error Email/Password", "Error Email/Password", "Error Email/Password", "Error Email/Password" };
        public static readonly string[] validation_error = new string[] { "Errore di convalida", "Validation Error", "Validation Erreur", "Error de validación", "Validation Error", "Validation Error", "Validation Error", "Validation Error", "Validation Error", "Validation Error", "Validation Error" };
        public static readonly string[] username_password_required = new string[] { "Nome utente e password sono obbligatori", "Username and Password are required", "Nom d'utilisateur et mot de passe nécessaire", "Se requiere nombre de usuario y contraseña", "Username and Password are required", "Username and Password are required", "Username and Password are required", "Username and Password are required", "Username and Password are required", "Username and Password are required", "Username and Password are required" };
        public static readonly string[] richiesta_email_password = new string[] { "Inserisci la tua email e la password per accedere", "Enter your email and password to access", "EInsérer votre email et mot de passe pour l'accès", "Introduzca su correo electrónico y contraseña para acceder", "Enter your email and password to access", "Enter your email and password to access", "Enter your email and password to access", "Enter your email and password to access", "Enter your email and password to access", "Enter your email and password to access", "Enter your email and password to access" };
        public static readonly string[] username = new string[] { "username", "username", "nom d'utilisateur", "username", "username", "username", "username", "username", "username", "username", "username" };
        public static readonly string[] password = new string[] { "password", "password", "mot de passe", "password", "password", "password", "password", "password", "password", "password", "password" };
        public static readonly string[] ricordami = new string[] { "Ricordami", "Remember", "Ne pas oublier", "Recordar", "Remember", "Remember", "Remember", "Remember", "Remember", "Remember", "Remember" };
        public static readonly string[] accedi = new string[] { "Accedi", "Login", "Se connecter", "Login", "Login", "Login", "Login", "Login", "Login", "Login", "Login" };
        
        /// <summary>
        /// Takes a two-letter ISO language name and returns its array index. Any code not listed,
        /// including null, falls to the default of 1, the English column.
        /// </summary>
        public static UInt16 Indice_lingua(String lingua)
        {
            UInt16 i = 0;
            switch (lingua)
            {
                case "it":
                    i = 0;
                    break;

                case "en":
                    i = 1;
                    break;

                case "fr":
                    i = 2;
                    break;

                case "es":
                    i = 3;
                    break;

                case "pl":
                    i = 4;
                    break;

                // Shares index 4 with "pl", so both get the same column of every array.
                case "de":
                    i = 4;
                    break;

                case "pt":
                    i = 6;
                    break;

                case "ru":
                    i = 7;
                    break;

                case "ro":
                    i = 8;
                    break;

                case "lt":
                    i = 8;
                    break;

                case "nl":
                    i = 8;
                    break;

                default:
                    i = 1;
                    break;
            }
            return i;
        }
    }


    /// <summary>
    /// A carousel whose only page here is the login page, built around the ILoginManager it is
    /// given.
    /// </summary>
    public class LoginModalPage : CarouselPage
    {
        ContentPage login;
        ContentPage create;
        public LoginModalPage(ILoginManager ilm)
        {
            login = new LoginPage(ilm);
            Children.Add(login);

            // Any ContentPage sending the "Login" message scrolls the carousel back to the login
            // page. The subscription is tied to this carousel instance.
            MessagingCenter.Subscribe<ContentPage>(this, "Login", (sender) =>
            {
                SelectedItem = login;
            });
        }
    }
}
