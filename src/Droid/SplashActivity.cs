/*
 * Launcher activity shown under the splash theme. Each time it resumes, it starts a background
 * task that waits three seconds, then launches MainActivity with a "Startup" extra and finishes
 * itself. NoHistory keeps it off the back stack.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.AppCompat.App;

namespace namespaceapp.cloud.Droid
{
    [Activity(MainLauncher = true, Theme = "@style/MyTheme.Splash", NoHistory = true)]
    public class SplashActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);

            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The delay runs on a pool thread, so the splash screen keeps drawing while it waits.
            Task startupWork = new Task(() => { SimulateStartup(); });
            startupWork.Start();
        }

        /// <summary>
        /// Being async void, any exception here never reaches a caller.
        /// </summary>
        async void SimulateStartup()
        {
            Log.Debug(TAG, "Performing some startup work that takes a bit of time.");
            await Task.Delay(3000);
            Log.Debug(TAG, "Startup work is finished - starting MainActivity.");
            var StartupIntent = new Intent(this, typeof(MainActivity));
            StartupIntent.PutExtra("Startup", "true");
            StartActivity(StartupIntent);
            // Finishing after StartActivity means Back from MainActivity does not return to the
            // splash.
            this.Finish();
        }
    }
}
