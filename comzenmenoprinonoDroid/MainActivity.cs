/*
 * Android entry activity that hosts the Xamarin.Forms app in a portrait-locked window. OnCreate
 * initializes Xamarin.Essentials and Forms, asks for any runtime permissions not yet granted, then
 * loads the shared App. Permission results are forwarded to Essentials before the base handler
 * sees them.
 */
using System.Runtime.Versioning;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace com.zenmeno.prinono.Droid
{
    /// <summary>
    /// Because ConfigurationChanges lists size, orientation, UI mode and layout changes, Android
    /// keeps this instance through them instead of recreating it and rerunning OnCreate.
    /// </summary>
    [Activity(Label = "Voci da La Zanzara", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        readonly string[] Permissions = new string[]
        {
        };

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Both Init calls must run before LoadApplication, since App builds Forms pages that
            // depend on them.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CheckPermissions();
            LoadApplication(new App());
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding lets permission requests made through Essentials complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnStart()
        {
            base.OnStart();

        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Checks every listed permission. If any one is not granted, it requests the whole list in
        /// one call with request code 0, and the answer arrives in OnRequestPermissionsResult.
        /// </summary>
        void CheckPermissions()
        {
            bool permissionsAccepted = true;
            foreach (var p in Permissions)
            {
                if (CheckSelfPermission(p) != Android.Content.PM.Permission.Granted)
                {
                    permissionsAccepted = false;
                }
            }

            if (!permissionsAccepted)
            {
                RequestPermissions(Permissions, 0);
            }
        }
    }
}
