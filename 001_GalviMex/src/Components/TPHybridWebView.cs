/*
 * A HybridWebView that bridges page JavaScript to native code: the constructor registers named
 * callbacks that route to TPCommons, TPAppSession and its own jStorageSet. After each load it
 * tells the page which platform it runs on, hands back the stored jStorage data and asks the page
 * to start a mobile session login. On iOS, every Uri change or navigation writes a fresh GUID into
 * App.AppWebViewNotLoaded and, for remote pages, checks connectivity and starts a 240-second
 * timer. LoadFinished clears that field, so the network error screen replaces the main page only
 * if the key is still there when the timer fires.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using XLabs.Serialization;
using Newtonsoft.Json;
using XLabs;
using System.Net.Http;
using Plugin.Connectivity;
using System.Threading.Tasks;

namespace GalviMex.Components
{
	public class TPHybridWebView : HybridWebView
	{
		/// <summary>
		/// When true, remote loads skip the connectivity check and the load timeout.
		/// </summary>
		public bool ShowNoActivityIndicator = false;
		public string TPWebViewKey{ get; set;}

		public TPHybridWebView (IJsonSerializer jsonSerializer) : base(jsonSerializer)
		{ 
	 
			RegisterCallback ("JSLog", TPCommons.JSLog);
			RegisterCallback ("ShowPage", TPCommons.ShowPage);
			RegisterCallback ("OpenBrowser", TPCommons.OpenBrowser);
			RegisterCallback ("ShowActivityIndicator", TPCommons.ShowActivityIndicator);
			RegisterCallback ("HideActivityIndicator", TPCommons.HideActivityIndicator);
			RegisterCallback ("GoHome", TPCommons.GoHome);
			RegisterCallback ("GoPopAsync", TPCommons.GoPopAsync);
			RegisterCallback ("GoToLogin", TPCommons.GoToLogin);
			RegisterCallback ("GoToSignUp", TPCommons.GoToSignUp);
			RegisterCallback ("GoToLoginSignUp", TPCommons.GoToLoginSignUp);
			RegisterCallback ("DoLogout", TPAppSession.DoLogout);
			RegisterCallback ("TogglePushNotificationState", TPCommons.TogglePushNotificationState);
			RegisterCallback ("jStorageSet", jStorageSet);
			RegisterCallback ("EngageSession", TPAppSession.EngageSession);
			RegisterCallback ("ClearCurrentLocation", TPCommons.ClearCurrentLocation);

			LoadFinished += delegate(object sender, EventArgs e) {
				// The spinner is hidden only for remote pages, the only ones for which
				// CheckNetwork shows it.
				if (TPCommons.isRemoteUri (Uri.OriginalString)) {
					TPCommons.HideActivityIndicator (string.Empty);
				}
				Device.OnPlatform (
					iOS : () => CallJsFunction ("TPMApp.detectPlatform", new object[]{ "IOS" })
					, Android : () => CallJsFunction ("TPMApp.detectPlatform", new object[]{ "ANDROID" })
					, WinPhone : null
					, Default : null
				);

				CallJsFunction ("TPMApp.hybridWebViewLoaded", new object[]{ jStorageGet() });
				CallJsFunction ("TPMApp.doMobileSessionLogin", new object[]{ string.Empty });
				// On the directory page, the location is fetched first; then a one-second timer
				// polls iOSShowPlaces until a location is available.
				Device.OnPlatform (iOS : async () => {
					if (Uri.OriginalString.Contains ("PocketDirectory.html")) { 
						await TPCommons.iOSGetCurrentLocation();
						Device.StartTimer (new TimeSpan (0, 0, 1), iOSShowPlaces);
					}
				});
				// Clearing the key marks this load as finished, so a pending UnloadWebview timer
				// does nothing.
				App.AppWebViewNotLoaded = null;
			};
			Navigating += async delegate(object e,XLabs.EventArgs<Uri> n) {
				Device.OnPlatform (
					iOS: HandleNavigating
				); 
			};
		}

		/// <summary>
		/// Runs on the main thread: it resets the app to a new navigation root on WelcomePage,
		/// clears the pending-load key and alerts on the current page.
		/// </summary>
		public static void DisplayNetworkError() {
			TPCommons.HideActivityIndicator (string.Empty);
			Device.BeginInvokeOnMainThread (() => {
				Application.Current.MainPage = new TPNavigationPage(new Pages.WelcomePage ());	
				App.Navigation = Application.Current.MainPage.Navigation;
				App.AppWebViewNotLoaded = null;
				App.CurrentPage.DisplayAlert ("No/Very Slow Internet Connection", "Please check your internet connection and try again", "OK");
			});
		}

		/// <summary>
		/// The saved string is given back to the page by jStorageGet after the next load.
		/// </summary>
		public void jStorageSet(String data){
			Device.BeginInvokeOnMainThread (() => {
				Application.Current.Properties ["jStorage_Data"] = data;
				Application.Current.SavePropertiesAsync ();
			});
		}

		public string jStorageGet() {
			string jStorage_data = string.Empty;
			try{
				// A missing key throws, and a stored null makes the Equals call throw; both are
				// caught, so the page always receives a string.
				jStorage_data = (string) Application.Current.Properties ["jStorage_Data"];
				jStorage_data = (!jStorage_data.Equals (null)) ? jStorage_data : string.Empty;
			}catch (Exception e){
				jStorage_data = string.Empty;
			}
			return jStorage_data;
		}

		protected async override void OnPropertyChanged (string propertyName)
		{
			base.OnPropertyChanged (propertyName);

			Device.OnPlatform(
				iOS : async () => { 
					// Same steps as HandleNavigating, here triggered by changes to the Uri
					// property.
					if(propertyName == "Uri"){
						TPWebViewKey = Guid.NewGuid().ToString();
						App.AppWebViewNotLoaded = TPWebViewKey;

						if(TPCommons.isRemoteUri(Uri.OriginalString) && !this.ShowNoActivityIndicator){
							await CheckNetwork();			
						}
					}
				}
			);
		}

		/// <summary>
		/// Checks the network.
		/// </summary>
		protected async Task<bool> CheckNetwork()
		{
			TPCommons.ShowActivityIndicator (string.Empty);

			CrossConnectivity.Dispose ();
			var isConnected = CrossConnectivity.Current.IsConnected;
			if (isConnected == false) {
				DisplayNetworkError ();
				return false;
			} else {
				// Probes the page's host on port 80, waiting up to 10000 ms.
				bool isReachable = await CrossConnectivity.Current.IsRemoteReachable(Uri.Host, 80, 10000);
				if (isReachable == false) {
					DisplayNetworkError ();
					return false;
				} else { 
					// UnloadWebview returns false, so this timer fires once, after 240 seconds.
					Device.StartTimer (new TimeSpan (0, 0, 240), UnloadWebview);
				}

			}
			return true;
		}


		private bool UnloadWebview(){
			// The keys match only if no later navigation replaced the key and LoadFinished has not
			// cleared it.
			if(App.AppWebViewNotLoaded == TPWebViewKey) {
				DisplayNetworkError ();
			}
			return false;
		}

		private async void HandleNavigating(){
			TPWebViewKey = Guid.NewGuid ().ToString ();
			App.AppWebViewNotLoaded = TPWebViewKey;

			if (TPCommons.isRemoteUri (Uri.OriginalString) && !this.ShowNoActivityIndicator) {
				await CheckNetwork ();
			}
		}

		private bool iOSShowPlaces(){
			if (App.CurrentLocation != null) {
				// Joins the elements of App.CurrentLocation with "|". Returning false stops the
				// one-second timer; returning true keeps it polling.
				string currentLocation = string.Join ("|", App.CurrentLocation);
				CallJsFunction ("TPMApp.iOSShowPlaces", new object[]{ currentLocation });
				return false;
			} else {
				return true;
			}
		}
	}
}
