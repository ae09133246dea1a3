/*
 * Hosts the Xamarin.Forms application in an AppCompat activity locked to portrait; SplashActivity
 * starts it after its delay.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.OS;

using Xamarin.Forms;

namespace namespaceapp.cloud.Droid
{
	[Activity (Label = "App Cloud", Icon = "@drawable/icon", Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// Forms.Init has to run before LoadApplication, because constructing App creates Forms
			// pages.
			Xamarin.Forms.Forms.Init(this, bundle);
			LoadApplication (new App());
		}
	}
}
