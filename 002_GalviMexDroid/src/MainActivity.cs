/*
 * Hosts a Xamarin.Forms app in an Android activity and sends the hardware back button to
 * JavaScript in the toolbar web view. It also answers file-chooser requests by handing the picked
 * file's URI to a callback held in static fields of TPHybridWebViewRender. Two dependency services
 * are registered: one gives the assets folder as the base URL, the other switches the current
 * activity's soft-keyboard mode.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using XLabs.Forms;
using Xamarin.Forms;
using XLabs;
using GalviMex.Controls;
using XLabs.Forms.Controls;

[assembly: Dependency(typeof(GalviMex.Droid.BaseUrl_Droid))]
[assembly: Dependency(typeof(GalviMex.Droid.TPService_Droid))]

namespace GalviMex.Droid
{
	[Activity (Label = "PririRel", Icon = "@drawable/icon", Theme = "@style/PririRelTheme", MainLauncher = true,
	WindowSoftInputMode=SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize,
		ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : XFormsApplicationDroid
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// Forms is initialised before the App is constructed and loaded.
			Xamarin.Forms.Forms.Init (this, bundle);
			LoadApplication (new App());
		}

		public override void OnBackPressed ()
		{
			// The base handler is not called, so the activity only closes if the script does that.
			HybridWebView view = (HybridWebView)App.ToolbarWebView;

			view.CallJsFunction ("TPMApp.droidGoBack", new string[]{ "" });

		}

		/// <summary>
		/// A Release of "4.4.2" parses to 4 and takes the single-URI branch, while "5.1.1" parses
		/// to 5.
		/// </summary>
		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			// The Lollipop chooser callback takes an array of URIs, while older versions take a
			// single value, so the version decides which stored callback is answered: Lollipop (5)
			// and later take the array.
			if (int.Parse (Android.OS.Build.VERSION.Release.Split ('.') [0]) >= 5) {

				if (requestCode == TPHybridWebViewRender.FILECHOOSER_RESULTCODE) {
					if (TPHybridWebViewRender.mFilePathCallback == null) {
						return;
					}
					// A cancelled or empty pick still delivers null, so the pending request is
					// answered.
					Android.Net.Uri[] results = null;
					// Check that the response is a good one
					if (resultCode == Result.Ok) {
						String dataString = data.DataString;
						if (dataString != null) {
							results = new Android.Net.Uri[]{ Android.Net.Uri.Parse (dataString) };
						}
					}
					TPHybridWebViewRender.mFilePathCallback.OnReceiveValue (results);
					// The callback is cleared so each one is answered once.
					TPHybridWebViewRender.mFilePathCallback = null;
					return;
				}

			} else {

				if (requestCode == TPHybridWebViewRender.FILECHOOSER_RESULTCODE) {
					if (null == TPHybridWebViewRender.mUploadMessage)
						return;
					// This is null when there is no intent or the pick was not OK.
					Java.Lang.Object result = null == data || resultCode != Result.Ok ? null : data.Data;
					TPHybridWebViewRender.mUploadMessage.OnReceiveValue (result);
					TPHybridWebViewRender.mUploadMessage = null;

				}
			}
		}

	}

	public class BaseUrl_Droid:IBaseUrl
	{
		public string Get ()
		{
			// Relative page paths resolve against the APK's assets folder.
			return "file:///android_asset/";
		}
	}

	public class TPService_Droid:ITPService
	{
		/// <summary>
		/// Pan moves the window instead of resizing it, unlike the AdjustResize the activity starts
		/// with.
		/// </summary>
		public void SoftKeyboardPan ()
		{
			((Activity)Forms.Context).Window.SetSoftInputMode (SoftInput.AdjustPan);
		}

		public void SoftKeyboardResize ()
		{
			((Activity)Forms.Context).Window.SetSoftInputMode (SoftInput.AdjustResize);
		}
	}
}
