/*
 * Renders the HybridWebView with a chrome client that answers a page's file input by opening
 * Android's content chooser. The client keeps the page's callback in a static field:
 * mFilePathCallback on Android 5 and later, mUploadMessage before. StartFileChooser then starts
 * the chooser with request code FILECHOOSER_RESULTCODE, so the activity's result can be matched to
 * the request and passed to that stored callback.
 */
using Android.App;
using Android.Content;
using Android.Webkit;
using GalviMex.Components;
using GalviMex.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Forms.Controls;

[assembly: ExportRenderer(typeof(TPHybridWebView), typeof(TPHybridWebViewRender))]

namespace GalviMex.Controls
{
	/// <summary>
	/// Lets a page's file input pick a file: the chooser's answer comes back through
	/// MainActivity.OnActivityResult, which hands it to the callback stored here.
	/// </summary>
	public class TPHybridWebViewRender : HybridWebViewRenderer
	{
		public const int FILECHOOSER_RESULTCODE = 1;

		// Android 5 and later
		public static IValueCallback mFilePathCallback;

		// Before Android 5
		public static IValueCallback mUploadMessage;

		protected override void OnElementChanged (ElementChangedEventArgs<HybridWebView> e)
		{
			base.OnElementChanged (e);
			Control.SetWebChromeClient (new TPWebChromeClient ());
		}

		static void StartFileChooser ()
		{
			var intent = new Intent (Intent.ActionGetContent);
			intent.SetType ("*/*");
			((Activity)Forms.Context).StartActivityForResult (Intent.CreateChooser (intent, "File Chooser"), FILECHOOSER_RESULTCODE);
		}

		class TPWebChromeClient : WebChromeClient
		{
			public override bool OnShowFileChooser (Android.Webkit.WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
			{
				// Only one callback is kept, so a second request made before the answer replaces
				// the first.
				mFilePathCallback = filePathCallback;
				StartFileChooser ();
				// Returning true tells the web view that the app handles the chooser and will call
				// filePathCallback itself.
				return true;
			}

			/// <summary>
			/// Lets Android's older web views find openFileChooser, which WebChromeClient does not
			/// declare in C#.
			/// </summary>
			[Java.Interop.Export]
			public void openFileChooser (IValueCallback uploadMsg, string acceptType, string capture)
			{
				mUploadMessage = uploadMsg;
				StartFileChooser ();
			}
		}
	}
}
