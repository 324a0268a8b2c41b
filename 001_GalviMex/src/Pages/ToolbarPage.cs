/*
 * Hosts the main content in a hybrid web view kept in the shared App.ToolbarWebView. It loads a
 * local URL and registers callbacks so the page script can load URLs, toggle the menu, go back,
 * log out and show help. The view sits in a stack layout set as TPContent before TPSetupPage runs.
 * Every callback does its UI work through Device.BeginInvokeOnMainThread.
 */
using System;

using Xamarin.Forms;
using XLabs.Serialization.JsonNET;
using GalviMex.Components;

namespace GalviMex.Pages
{
	public class ToolbarPage : TPContentPage
	{
		public ToolbarPage (string productUrl, string pageTitle = "")
		{
			var serializer = new JsonSerializer();

			// Stored in the shared App field, so a later ToolbarPage replaces it and every method
			// here acts on the newest view.
			App.ToolbarWebView = new TPHybridWebView(serializer) { 
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand, 
				BackgroundColor = Color.Black, 
				Uri = TPCommons.GetLocalWebViewURL(productUrl)
			};

			App.ToolbarWebView.RegisterCallback ("LoadUrl", LoadUrl);
			App.ToolbarWebView.RegisterCallback ("ToggleMenu", ToggleMenu);
			App.ToolbarWebView.RegisterCallback ("GoBack", GoBack);
			App.ToolbarWebView.RegisterCallback ("DoLogoutAndGoBack", DoLogoutAndGoBack);
			App.ToolbarWebView.RegisterCallback ("ShowHelp", ShowHelp);

			var webLayout = new StackLayout ();
			webLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			webLayout.VerticalOptions = LayoutOptions.FillAndExpand;
			webLayout.Children.Add (App.ToolbarWebView);

			this.TPContent = webLayout;

			this.TPSetupPage ();
		}

		public void LoadUrl(string url)
		{
			Device.BeginInvokeOnMainThread(() => {
				// Both branches set the same URI. Only the local branch hides the activity
				// indicator.
				if(TPCommons.isRemoteUri(url))
				{
					App.ToolbarWebView.Uri = TPCommons.GetLocalWebViewURL(url);
				}
				else
				{
					App.ToolbarWebView.Uri = TPCommons.GetLocalWebViewURL(url);
					// Pocket directory map pages hide the indicator only when they finish loading.
					// Other pages hide it at once.
					if(TPCommons.isPocketDirectoryMap(url)) {
						bool pageLoaded = false;
						// Added beside the web view's own handlers; the flag makes only the first
						// finished load hide the indicator.
						App.ToolbarWebView.LoadFinished += (object e, EventArgs n) => {
							if(!pageLoaded)
							{
								pageLoaded = true;
								TPCommons.HideActivityIndicator(string.Empty);
							}
						};
					} else {
						TPCommons.HideActivityIndicator(string.Empty);
					}
				}
			});
		}

		public void GoBack(string n = "")
		{
			Device.BeginInvokeOnMainThread(() => {
				// Replaces this page with a new WelcomePage inside a navigation page that has no
				// bar and no back button. Neither task is awaited, so the push starts without
				// waiting for the pop.
				var navPage = new TPNavigationPage (new WelcomePage ());
				NavigationPage.SetHasNavigationBar (navPage, false);
				NavigationPage.SetHasBackButton(navPage, false);

				this.Navigation.PopAsync ();
				this.Navigation.PushAsync (navPage);
			});
		}

		public void DoLogoutAndGoBack(string n = "")
		{
			Device.BeginInvokeOnMainThread(() => {
				// Ends the session first, then navigates the same way as GoBack.
				TPAppSession.DoLogout(string.Empty);
				var navPage = new TPNavigationPage (new WelcomePage ());
				NavigationPage.SetHasNavigationBar (navPage, false);
				NavigationPage.SetHasBackButton(navPage, false);

				this.Navigation.PopAsync ();
				this.Navigation.PushAsync (navPage);
			});
		}

		/// <summary>
		/// Created on first use by ShowHelp and added to BaseLayout at full page size.
		/// </summary>
		TPHelpPopup HelpPopup { get; set; }

		public void ShowHelp(string helpId)
		{
			var helpShown = TPCommons.CheckIfHelpShown(helpId);
			// Help that has already been seen is skipped before any UI work is queued. UpdateHelp
			// checks again.
			if (helpShown)
				return;
			Device.BeginInvokeOnMainThread(() => {
				// One popup per page, reused for a later help id.
				if (HelpPopup == null) {
					HelpPopup = new TPHelpPopup(helpId);
					BaseLayout.Children.Add(
						HelpPopup,
						Constraint.Constant(0),
						Constraint.Constant(0),
						Constraint.RelativeToParent(parent => parent.Width),
						Constraint.RelativeToParent(parent => parent.Height)
					);
				} else {
					HelpPopup.UpdateHelp(helpId);
				}
			});
		}
	}
}
