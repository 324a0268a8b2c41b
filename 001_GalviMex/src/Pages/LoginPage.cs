/*
 * Hosts the login web view and reacts to two script callbacks from it. LoadUrl points the same web
 * view at another page. PostLoginRedirect hands the received session data to TPAppSession, then
 * replaces this page with the products toolbar page. Both marshal onto the main thread before
 * touching the view or the navigation stack.
 */
using Xamarin.Forms;
using GalviMex.Components;
using XLabs.Serialization.JsonNET;
using GalviMex;
using XLabs.Serialization;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace GalviMex.Pages
{
	public class LoginPage : TPMasterContentPage
	{
		public TPHybridWebView LoginWebView { get; set; }

		public void LoadUrl(string url)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// The script's string goes through TPCommons.GetLocalWebViewURL before it becomes
				// the web view's Uri.
				LoginWebView.Uri = TPCommons.GetLocalWebViewURL(url);
			});
		}

		public void PostLoginRedirect(string AppSessionData)
		{

			Device.BeginInvokeOnMainThread(() =>
			{
					// The session is engaged first, so it is in place before the toolbar page is
					// constructed.
					TPAppSession.EngageSession(AppSessionData);
					var page = new TPNavigationPage(new ToolbarPage("ProductsAccordion.html","PRODUCTS"));
					Xamarin.Forms.NavigationPage.SetHasNavigationBar(page, false);
					Xamarin.Forms.NavigationPage.SetHasBackButton(page, false);
					// Pops this page and then pushes the new one, so the login screen is removed
					// rather than left beneath the products page.
					Navigation.PopAsync();
					Navigation.PushAsync(page);
			});
		}

		public LoginPage ()
		{

			BackgroundColor = Color.Black;
			var serializer = new XLabs.Serialization.JsonNET.JsonSerializer();

			var BaseLayout = new RelativeLayout {

				BackgroundColor = Color.Black,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};



			LoginWebView = new TPHybridWebView(serializer) {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				Uri = TPCommons.GetLocalWebViewURL("https://www.insureportal.example/8802f8c2-2e9f-11e5-ab86-10ddb1db5f8f/login/")
			};

			LoginWebView.RegisterCallback("PostLoginRedirect", (s) => PostLoginRedirect(s));
			LoginWebView.RegisterCallback("LoadUrl", (s) => LoadUrl(s));

			// Added before the shared App.TPMainActivityIndicator, which is added next and so
			// draws on top; both fill the whole layout.
			BaseLayout.Children.Add(
				LoginWebView,
				Constraint.RelativeToParent(parent => 0.0),
				Constraint.RelativeToParent(parent => 0.0),
				Constraint.RelativeToParent(parent => parent.Width),
				Constraint.RelativeToParent(parent => parent.Height)
			);


			// Stick the activity indicator above all webviews

		BaseLayout.Children.Add(
			App.TPMainActivityIndicator,
			Constraint.RelativeToParent(parent => 0.0),
			Constraint.RelativeToParent(parent => 0.0),
			Constraint.RelativeToParent(parent => parent.Width),
			Constraint.RelativeToParent(parent => parent.Height)
		);

			var GenericPage = new StackLayout{ 
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				Spacing = 0,
				Children = {BaseLayout}
			};

			Content = GenericPage;
		}
	}
}
