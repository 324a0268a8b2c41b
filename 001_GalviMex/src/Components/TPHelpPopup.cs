/*
 * Shows a semi-transparent overlay with a local help page in a hybrid web view and a close button
 * in its top-right corner. The popup starts hidden if TPCommons reports its help id as already
 * shown. Closing it, either from the button or from the page's "HideHelp" callback, fades it out,
 * hides it and saves "SHOWN" in the application properties under a key built by GenerateHelpKey.
 * UpdateHelp lets one popup be reused for another help id.
 */
using System;
using System.Text.RegularExpressions;

using Xamarin.Forms;
using XLabs.Serialization.JsonNET;

namespace GalviMex.Components
{
	public class TPHelpPopup : RelativeLayout
	{
		public string HelpId { get; set; }
		public TPHybridWebView HelpWebView { get; set; }

		public TPHelpPopup (string helpId)
		{
			this.HorizontalOptions = LayoutOptions.FillAndExpand;
			this.VerticalOptions = LayoutOptions.FillAndExpand;

			this.HelpId = helpId;

			// The page name comes from the id, so "intro" gives "Help-intro.html", which is then
			// resolved to a local URL.
			string url = "Help-" + this.HelpId + ".html";

			this.Opacity = 0.7;
			var serializer = new JsonSerializer();
			HelpWebView = new TPHybridWebView(serializer) { 
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand, 
				BackgroundColor = Color.Black, 
				Uri = TPCommons.GetLocalWebViewURL(url)
			};

			// The help page can close the popup by invoking "HideHelp". Its argument is ignored.
			HelpWebView.RegisterCallback ("HideHelp", HideHelp);

			var btnClose = new Button { 
				WidthRequest = 48,
				HeightRequest = 48,
				BorderColor = Color.Transparent,
				BorderRadius = 0,
				BackgroundColor = Color.Transparent,
				FontSize = 16,
				Text = "x",
				TextColor = Color.Black
			};

			btnClose.Clicked += (object e, EventArgs n) => {
				this.HideHelp(string.Empty);
			};

			this.Children.Add(this.HelpWebView,
				Constraint.RelativeToParent((RelativeLayout parent) =>
					{
						return 0;
					}),
				Constraint.RelativeToParent((RelativeLayout parent) =>
					{
						return 0;
					}),
				Constraint.RelativeToParent((RelativeLayout parent) =>
					{
						return parent.Width;
					}),
				Constraint.RelativeToParent((RelativeLayout parent) =>
					{
						return parent.Height;
					})
			);
			// Pinned to the top-right corner: x is the parent width minus the 48-unit button
			// width, and y is 0.
			this.Children.Add(btnClose,
				Constraint.RelativeToParent((RelativeLayout parent) =>
					{
						return parent.Width - 48;
					}),
				Constraint.RelativeToParent((RelativeLayout parent) =>
					{
						return 0;
					}),
				Constraint.Constant(48),
				Constraint.Constant(48)
			);

			var helpShown = TPCommons.CheckIfHelpShown(helpId);
			this.IsVisible = !helpShown;
		}

		public async void HideHelp(string n = "" )
		{
			// Runs on the UI thread whichever thread calls it.
			Device.BeginInvokeOnMainThread(async () => {
				await this.FadeTo(0, 250);

				this.IsVisible = false;
	
				// The key comes from the current HelpId, so it marks the help last set by the
				// constructor or UpdateHelp.
				var key = this.GetHelpKey();
				var properties = Application.Current.Properties;

				properties[key] = "SHOWN";
				await Application.Current.SavePropertiesAsync();
			});

		}

		public void UpdateHelp(string helpId) {
			var helpShown = TPCommons.CheckIfHelpShown(helpId);
			// If the help is already shown, nothing changes: HelpId, page, visibility and opacity
			// keep their old values.
			if(!helpShown)
			{
				this.HelpId = helpId;
				this.HelpWebView.Uri = TPCommons.GetLocalWebViewURL ("Help-" + this.HelpId + ".html");
				this.IsVisible = !helpShown;
				// Restores the opacity that the fade in HideHelp left at 0.
				this.Opacity = 0.7;
			}
		}

		private string GetHelpKey() {
			return GenerateHelpKey(this.HelpId);
		}

		public static string GenerateHelpKey(string helpId) {
			var rgx = new Regex("[^a-zA-Z0-9]");
			// For "Main Menu/Start!", each non-alphanumeric becomes a space, giving "Main Menu
			// Start ", which is trimmed and joined to "HelpShown_Main_Menu_Start". Runs of symbols
			// give repeated underscores.
			var helpKey = "HelpShown_" + rgx.Replace(helpId, " ").Trim().Replace(" ", "_");

			return helpKey;
		}
	}
}
