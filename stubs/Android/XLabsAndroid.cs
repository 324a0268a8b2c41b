// Stand-in for XLabs' Android part (XLabs.Forms on Android): the activity that loads a Forms application,
// and the renderer base that gives a HybridWebView its Android web view.
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace XLabs.Forms
{
	public class XFormsApplicationDroid : Android.App.Activity
	{
		internal Application FormsApplication;

		public void LoadApplication(Application application)
		{
			FormsApplication = application;
		}
	}
}

namespace XLabs.Forms.Controls
{
	public class HybridWebViewRenderer
	{
		public Android.Webkit.WebView Control { get; } = new Android.Webkit.WebView();

		protected virtual void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
		{
		}

		internal void SetElement(HybridWebView element)
		{
			OnElementChanged(new ElementChangedEventArgs<HybridWebView>(null, element));
		}
	}
}
