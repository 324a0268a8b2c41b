/*
 * A full-screen web view login and sign-up page. Its JavaScript calls back into three named
 * handlers: sign-up opens a full-size popup over the page, while login and guest browsing replace
 * this page on the navigation stack with a navigation page that has no bar. The shared app
 * activity indicator is layered over the web view, and the whole layout lives inside a popup
 * layout so that the sign-up view can be shown on top.
 */
using System;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using GalviMex.Components;
using GalviMex.Pages;
using GalviMex.Views;
using XLabs.Serialization.JsonNET;

namespace GalviMex.Pages{
	public class LoginSignUpPage : TPMasterContentPage{
		public LoginSignUpPage( bool showSignUp = false ){	
			var Serializer = new JsonSerializer();			
			var WebViewLoginSignUp = new TPHybridWebView( Serializer ){
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				//Created Local HTML
				BackgroundColor = Color.Black,
				Uri = TPCommons.GetLocalWebViewURL("LoginSignUp.html"),
			};
			
			//Register Call backs (JS -> CSharp)
			WebViewLoginSignUp.RegisterCallback("DoSignUp", DoSignUp);
			// The callback names must match the ones the page's JavaScript invokes.
			WebViewLoginSignUp.RegisterCallback("DoLogin", DoLogin);
			WebViewLoginSignUp.RegisterCallback("BrowseAsGuest", BrowseAsGuest);
			
			RelativeLayout ContentLayout = new RelativeLayout(){
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};			
						
			//Add Main Content to Layout
			ContentLayout.Children.Add(
				WebViewLoginSignUp, 
				Constraint.Constant(0), 
				Constraint.Constant(0), 
				Constraint.RelativeToParent((parent) =>{ return parent.Width; }), 
			    Constraint.RelativeToParent((parent) =>{ return parent.Height; })
			);
			// Added after the web view so the shared indicator covers the whole page when it is
			// visible.
			ContentLayout.Children.Add(
				App.TPMainActivityIndicator,
				Constraint.RelativeToParent((parent) =>{ return 0; }), 
				Constraint.RelativeToParent((parent) =>{ return 0; }), 
				Constraint.RelativeToParent((parent) =>{ return parent.Width; }), 
			    Constraint.RelativeToParent((parent) =>{ return parent.Height; })
			);
			
			LoginSignUpPopup = new PopupLayout{ Content = ContentLayout };

			this.Content = LoginSignUpPopup;
			// DoSignUp posts its work to the main thread, so the popup opens after construction
			// finishes.
			if( showSignUp ) DoSignUp();
		}	
		
		private PopupLayout LoginSignUpPopup{ get; set; }
		
		/// <summary>
		/// The unused string parameter with a default lets this method serve both as a JavaScript
		/// callback and as a direct call.
		/// </summary>
		public void DoSignUp( String Var = "" ){						
			Device.BeginInvokeOnMainThread(() => {
				//Show Popup
				LoginSignUpPopup.ShowPopup(new SignUpView(LoginSignUpPopup), Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => {return parent.Width;}), Constraint.RelativeToParent((parent) => { return parent.Height; }));				
			});	
		}
		
		public void DoLogin(String Var = ""){
			Device.BeginInvokeOnMainThread(() =>{
				var LoginNavView = new TPNavigationPage( new LoginPage() );			
				NavigationPage.SetHasNavigationBar(LoginNavView, false);
				NavigationPage.SetHasBackButton(LoginNavView, false);				
				// Pops this page before pushing, so Back does not return to the login choice
				// screen.
				Navigation.PopAsync();
				Navigation.PushAsync( LoginNavView );
			});
		
		}
		public void BrowseAsGuest(String Var = ""){
			Device.BeginInvokeOnMainThread(() =>{
				// Guests go straight to the products page inside the toolbar layout.
				var ProductsNavView = new TPNavigationPage( new ToolbarPage( "ProductsAccordion.html", "PRODUCTS" ) );			
				NavigationPage.SetHasNavigationBar(ProductsNavView, false);
				NavigationPage.SetHasBackButton(ProductsNavView, false);				
				Navigation.PopAsync();
				Navigation.PushAsync( ProductsNavView );
			});
		
		}
	}
}
