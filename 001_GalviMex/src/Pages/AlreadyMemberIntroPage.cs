/*
 * Builds an intro screen holding one hybrid web view that loads a local HTML page and answers two
 * script callbacks. DoLogin swaps the current page for the login page, and BrowseAsGuest swaps it
 * for the products toolbar page. Both marshal onto the main thread, then pop the current page
 * before pushing the new wrapped page.
 */
using Xamarin.Forms;
using GalviMex.Components;
using GalviMex;
using XLabs.Serialization;
using XLabs.Serialization.JsonNET;

namespace GalviMex.Pages
{
	public class AlreadyMemberIntroPage : TPMasterContentPage
	{

		public AlreadyMemberIntroPage()
		{
			var serializer = new JsonSerializer();

			var BaseLayout = new RelativeLayout
			{

				BackgroundColor = Color.Black,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand

			};

			// Starts at half opacity; the LoadFinished handler below fades it to full over 250 ms
			// with a cubic ease-in.
			var alreadyAMemberWebView = new TPHybridWebView(serializer)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				Uri = TPCommons.GetLocalWebViewURL("AlreadyAMember.html"),
				Opacity = 0.5
			};

			// Callback names must match what the loaded HTML invokes; the string argument is
			// passed through, but neither handler reads it.
			alreadyAMemberWebView.RegisterCallback("DoLogin", (t) => DoLogin(t));
			alreadyAMemberWebView.RegisterCallback("BrowseAsGuest", (t) => BrowseAsGuest(t));

			alreadyAMemberWebView.LoadFinished += (s, e) => {
				alreadyAMemberWebView.FadeTo(1, 250, Easing.CubicIn);
			};

			// The four constraints pin the web view to x 0, y 0 and the layout's full width and
			// height.
			BaseLayout.Children.Add(
				alreadyAMemberWebView,
				Constraint.RelativeToParent(parent => 0.0),
				Constraint.RelativeToParent(parent => 0.0),
				Constraint.RelativeToParent(parent => parent.Width),
				Constraint.RelativeToParent(parent => parent.Height)
			);

			var GenericPage = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				Spacing = 0,
				Children = { BaseLayout }
			};

			Content = GenericPage;
		}

		public void DoLogin(string t = "")
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				var page = new TPNavigationPage(new LoginPage());
				Xamarin.Forms.NavigationPage.SetHasNavigationBar(page, false);
				Xamarin.Forms.NavigationPage.SetHasBackButton(page, false);
						Navigation.PopAsync();
						Navigation.PushAsync(page);


			});
		}

		public void BrowseAsGuest(string t = "")
		{

			Device.BeginInvokeOnMainThread(() =>
			{
				var page = new TPNavigationPage(new ToolbarPage("ProductsAccordion.html","PRODUCTS"));
				Xamarin.Forms.NavigationPage.SetHasNavigationBar(page, false);
				Xamarin.Forms.NavigationPage.SetHasBackButton(page, false);
				Navigation.PopAsync();
				Navigation.PushAsync(page);
			});
		}
	}
}
