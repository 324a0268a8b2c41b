using Xamarin.Forms;
using XLabs.Forms.Controls;
using System;
using XLabs;
using XLabs.Serialization.JsonNET;
using XLabs.Serialization;
using GalviMex.Pages;
using GalviMex.Components;
using System.Runtime.CompilerServices;


namespace GalviMex
{
	/// <summary>
	/// Page with a body, a sliding main menu and the shared indicator. Set TPContent before calling
	/// TPSetupPage.
	/// </summary>
	public class TPContentPage : TPMasterContentPage
	{
		
		private bool _MenuShowing;


		public TPContentPage() { }

		public View TPContent { get; set; }

		TPMainMenu MainMenu { get; set; }

		View BodyContent { get; set; }

		public RelativeLayout BaseLayout { get; set; }

		bool MenuShowing
		{
			get { return _MenuShowing; }
			set { _MenuShowing = value; }
		}

		// Public method which calls the private properties and actually sets up the content page contents
		public void TPSetupPage()
		{
			BackgroundColor = Color.Black;

			MainMenu = new TPMainMenu (this);


			var BackButton = new FAButton {
				WidthRequest=48,
				BorderRadius=0,
				BackgroundColor=Color.Transparent,
				FontSize=20,
				Text="\uF053",
				TextColor=Color.Black,
				HorizontalOptions = LayoutOptions.Start
			};

			BackButton.Clicked += (object e, EventArgs n)=>{

				ParentView.ParentView.Navigation.PopAsync();

			};


			var MenuToggleButton = new FAButton {
				WidthRequest=48,
				BorderRadius=0,
				BackgroundColor=Color.Transparent,
				FontSize=20,
				Text="\uF0C9",
				TextColor=Color.Black,
				HorizontalOptions = LayoutOptions.End
			};

			MenuToggleButton.Clicked += (object e, EventArgs n)=>{

				ToggleMenu();	// Toggle menu

			};


			BaseLayout = new RelativeLayout { 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.FillAndExpand 
			};

			// TPContent is read here, so it must be assigned first or the container gets a null
			// child.
			var innerContainer = new StackLayout{ 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor=Color.FromHex("F5F5F5"), 
				Spacing=1, 
				Children={ TPContent } 
			};

			BodyContent = innerContainer;

			BaseLayout.Children.Add(
				BodyContent,
				Constraint.RelativeToParent(parent => 0.0),
				Constraint.Constant(0),
				Constraint.RelativeToParent(parent => parent.Width),
				Constraint.RelativeToParent(parent => parent.Height)
			);

			// The menu starts at x = Width, just off the right edge, and slides in over the body.
			BaseLayout.Children.Add(
				MainMenu,
				Constraint.RelativeToParent(parent => parent.Width),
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

			
			Content = BaseLayout;


		}

		// Called from within the TPContentPage (this class) when the main menu button is pressed

		public async void ToggleMenu(string n = "")
		{

				Device.BeginInvokeOnMainThread(() => {

				// Check where menu is and slide out body content if currently shown

				if (MenuShowing) {
					// Hide the menu
					HideMenu ();
				} else {
					// Show the menu
					ShowMenu ();
				}

				// Show and hide are async void and return at their first await, so the flag flips
				// before the animation ends. Rapid taps can start overlapping animations.
				MenuShowing = !MenuShowing;



				});

		}

		// Called from the app to show the menu

		public  async void ShowMenu(){

			// Adjust the styling

			BodyContent.ScaleTo (0.6);
			// The body shrinks to 0.6 and shifts left by 0.6 × Width. For a width of 400, it moves
			// to x = -240.
			BodyContent.LayoutTo (new Rectangle (0 - (Width * 0.6), 0, Width, Height));

			// Force menu to load new content
			MainMenu.LoadUrlInMainMenu ("MainMenu.html");
			// The footer menu is shown only after the slide-in animation completes.
			await MainMenu.LayoutTo(new Rectangle(0, 0,Width,Height));
			MainMenu.ShowFooterMenu ();

			// The soft keyboard is switched to pan while the menu is open, then back to resize in
			// HideMenu.
			DependencyService.Get<ITPService> ().SoftKeyboardPan ();
		}


		// Called from the app to hide the menu

		public async void HideMenu(){

			// Adjust the styling

			BodyContent.ScaleTo (1);
			BodyContent.LayoutTo (new Rectangle (0, 0,Width,Height));
			MainMenu.HideFooterMenu ();
			// Sends the menu back to x = Width, its off-screen start position. The keyboard mode
			// is restored afterwards.
			await MainMenu.LayoutTo (new Rectangle (Width, 0, Width, Height));
			DependencyService.Get<ITPService> ().SoftKeyboardResize ();
		}

	}
}
