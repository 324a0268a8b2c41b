/*
 * Static helpers shared across pages: navigation shortcuts, turning web-view file names into local
 * or remote URIs, toggling the app-wide activity indicator, flags persisted in
 * Application.Current.Properties, and storing the device position in App.CurrentLocation. Most
 * helpers that touch the UI queue their work with Device.BeginInvokeOnMainThread and act on
 * App.Navigation rather than on a particular page. Most navigation targets are wrapped in
 * TPNavigationPage with the bar and back button hidden. Some helpers pop the current page first
 * and others push on top of it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using System.Text.RegularExpressions;

using Xamarin.Forms;
using System.IO;
using Newtonsoft.Json.Linq;
using GalviMex.Components;
using Geolocator.Plugin;
using Geolocator.Plugin.Abstractions;
using GalviMex.Pages;

namespace GalviMex
{
    public class TPCommons
    {

        public static void JSLog(string logText)
        {
        }
        public static void AppLog(string logText)
        {

        }

        /// <summary>
        /// pageClass must name a type in GalviMex.Pages that has a parameterless constructor.
        /// Otherwise Type.GetType returns null and CreateInstance throws; because the method is
        /// async void, the caller cannot catch that exception.
        /// </summary>
        public static async void ShowPage(string pageClass)
        {
            // For pageClass "WelcomePage" the assembly-qualified name becomes
            // "GalviMex.Pages.WelcomePage, GalviMex", resolved by reflection. Unlike the other
            // helpers, this one wraps the page in a plain NavigationPage and runs without moving
            // to the main thread.
            Type type = Type.GetType("GalviMex.Pages." + pageClass + ", GalviMex");
            Page nextPage = (Page)Activator.CreateInstance(type);
            NavigationPage nextActivity = new NavigationPage(nextPage);
            NavigationPage.SetHasNavigationBar(nextActivity, false);
            NavigationPage.SetHasBackButton(nextActivity, false);
            // The pop is started without awaiting, while the push is awaited.
            App.Navigation.PopAsync();
            await App.Navigation.PushAsync(nextActivity);
        }

        /// <summary>
        /// Remote names pass through unchanged. Anything else becomes base/Content/fileName, with
        /// the base taken from the platform's IBaseUrl service, so "WelcomeCarousel.html" resolves
        /// into the bundled Content folder.
        /// </summary>
        public static Uri GetLocalWebViewURL(string fileName)
        {
            if (isRemoteUri(fileName))
            {
                return new Uri(fileName);
            }
            else
            {
                return new Uri(Path.Combine(DependencyService.Get<IBaseUrl>().Get(), "Content", fileName));
            }
        }

        public static bool isRemoteUri(string fileName)
        {
            Regex remoteUriRegex = new Regex(@"https?:\/\/");
            Match remoteUriRegexMatch = remoteUriRegex.Match(fileName);
            return remoteUriRegexMatch.Success;
        }
        public static bool isPocketDirectoryMap(string fileName)
        {
            // True when "PocketDirectory-" appears anywhere in the name, compared
            // case-sensitively.
            Regex remoteUriRegex = new Regex(@"PocketDirectory-");
            Match remoteUriRegexMatch = remoteUriRegex.Match(fileName);
            return remoteUriRegexMatch.Success;
        }


        public static void OpenBrowser(string Url)
        {
            Device.BeginInvokeOnMainThread(
            () =>
            {
                Device.OpenUri(new Uri(Url));
            }
            );

        }

        public static void ShowActivityIndicator(string s = "")
        {
            Device.BeginInvokeOnMainThread(
            () =>
            {
                // The single shared App.TPMainActivityIndicator is made visible and running
                // together; HideActivityIndicator below turns both off in the same way.
                App.TPMainActivityIndicator.IsVisible = true;
                App.TPMainActivityIndicator.IsRunning = true;
            }
            );
        }
        public static void HideActivityIndicator(string s = "")
        {
            Device.BeginInvokeOnMainThread(
            () =>
            {
                App.TPMainActivityIndicator.IsVisible = false;
                App.TPMainActivityIndicator.IsRunning = false;
            }
            );
        }

        public static void GoToLogin(string s = "")
        {
            Device.BeginInvokeOnMainThread(
            () =>
            {
                TPNavigationPage prefNextActivity = new TPNavigationPage(new LoginPage());
                NavigationPage.SetHasNavigationBar(prefNextActivity, false);
                NavigationPage.SetHasBackButton(prefNextActivity, false);
                // The current page is popped before the login page is pushed, whereas GoToSignUp
                // and GoToLoginSignUp push on top of it.
                App.Navigation.PopAsync();
                App.Navigation.PushAsync(prefNextActivity);
            }
            );


        }

        public static void GoToSignUp(string s = "")
        {
            Device.BeginInvokeOnMainThread(
            () =>
            {
                TPNavigationPage prefNextActivity = new TPNavigationPage(new LoginSignUpPage(true));
                NavigationPage.SetHasNavigationBar(prefNextActivity, false);
                NavigationPage.SetHasBackButton(prefNextActivity, false);
                App.Navigation.PushAsync(prefNextActivity);
            }
            );
        }

        public static void GoToLoginSignUp(string s = "")
        {

            Device.BeginInvokeOnMainThread(
            () =>
            {
                TPNavigationPage prefNextActivity = new TPNavigationPage(new LoginSignUpPage(false));
                NavigationPage.SetHasNavigationBar(prefNextActivity, false);
                NavigationPage.SetHasBackButton(prefNextActivity, false);
                App.Navigation.PushAsync(prefNextActivity);

            }
            );

        }

        public static bool CheckIfHelpShown(string helpId)
        {
            string HelpKey = TPHelpPopup.GenerateHelpKey(helpId);
            // True only when the key exists and its stored value equals the string "SHOWN"; an
            // absent key means the help has not been shown.
            bool Retval =
                Application.Current.Properties.ContainsKey(HelpKey)
                &&
                Application.Current.Properties[HelpKey].Equals("SHOWN")
                ;
            return Retval;
        }

        public static bool IsPushNotificationsAllowed()
        {
            string keyName = "IsPushNotificationsAllowed";
            // Notifications default to allowed. Only a stored value exactly equal to "BLOCKED"
            // turns them off; any other value, or no value at all, counts as allowed.
            if (!Application.Current.Properties.ContainsKey(keyName))
            {
                return true;
            }
            else
            {
                if (Application.Current.Properties[keyName].Equals("BLOCKED"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

        }
        public static string IsPushNotificationsAllowedYN()
        {
            return ((IsPushNotificationsAllowed())?"Y":"N");
        }

        public static void TogglePushNotificationState(string state)
        {
            // The state is stored as given, so only "BLOCKED" will later read as disallowed. The
            // save is started but not awaited, so the method returns before it completes.
            Application.Current.Properties["IsPushNotificationsAllowed"]=state;
            Application.Current.SavePropertiesAsync();
        }

        public static void GoPopAsync(string s = "")
        {
            Device.BeginInvokeOnMainThread(
            () =>
            {
                App.Navigation.PopAsync();
            }
            );
        }

        public static void GoHome(string s = "")
        {

            Device.BeginInvokeOnMainThread(
            () =>
            {
                // Pushes a fresh WelcomePage, whose constructor checks the first visit again and
                // records the visit time again.
                TPNavigationPage nextActivity = new TPNavigationPage(new WelcomePage());
                NavigationPage.SetHasNavigationBar(nextActivity, false);
                NavigationPage.SetHasBackButton(nextActivity, false);
                App.Navigation.PushAsync(nextActivity);
            }
            );


        }


        async public static Task iOSGetCurrentLocation()
        {
            var locator = CrossGeolocator.Current;
            // Asks the Geolocator plugin for 50-metre accuracy and waits at most 10000 ms. If the
            // lookup throws, the exception reaches the awaiting caller and App.CurrentLocation
            // keeps its previous value.
            locator.DesiredAccuracy = 50;
            var position = await locator.GetPositionAsync(timeout: 10000);
            // Stored as a two-element array, latitude first, then longitude.
            App.CurrentLocation = new double[] { position.Latitude, position.Longitude };


        }

        public static void ClearCurrentLocation(string s="")
        {
            // After this App.CurrentLocation is null, so readers must handle a missing position.
            App.CurrentLocation = null;
        }


    

    }
}
