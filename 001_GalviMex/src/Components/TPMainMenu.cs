/*
 * Builds the slide-in menu overlay: a transparent tap area on the left, a menu web view on the
 * right with a spinner behind it, and a footer web view along the bottom. JavaScript in the menu
 * pages calls back into this class by name to load pages into the shared toolbar web view or into
 * the menu itself. Loading a remote menu page runs a connectivity check that dims the menu and
 * clears App.MenuWebViewLoaded. The menu's LoadFinished handler sets that flag again and restores
 * the menu, while a 45-second timer reports a network error if the flag is still clear.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace GalviMex.Components
{
	public class TPMainMenu : RelativeLayout
	{
		public bool MenuWebViewLoaded;
		
		public TPContentPage ParentPage { get; set; }
		
		public TPMainMenu(TPContentPage ParentPage)
		{
			this.ParentPage = ParentPage;
			var Serializer = new XLabs.Serialization.JsonNET.JsonSerializer();
			
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;	
			BackgroundColor = Color.FromRgba(0,0,0,0);
			
			
			// Invisible, textless button over the left strip; tapping outside the menu closes it
			// through the parent page.
			var MenuToggle = new Button(){
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,				
				BorderRadius = 0,
				Text = String.Empty,
				TextColor = Color.Yellow,
				BackgroundColor = Color.FromRgba( 0 , 0, 0, 0),
			};
			
			MenuToggle.Clicked += (object sender, EventArgs e) =>{					
					ParentPage.ToggleMenu(String.Empty);
			};
			
			
			// Size requests use the parent page's size at construction, matching the 0.8 by 0.85
			// share the layout constraints give it below.
			MenuWebView = new TPHybridWebView( Serializer ){
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				HeightRequest = ParentPage.Height * 0.85,
				WidthRequest = ParentPage.Width * 0.8,
				ShowNoActivityIndicator = true,
				//Created Local HTML
				Uri = TPCommons.GetLocalWebViewURL("MainMenu.html")
			};
			
			//Register Main Menu Callback
			MenuWebView.RegisterCallback("MenuLoadUrl", MenuLoadUrl);
			// Lets menu JavaScript swap the menu's own page, as opposed to MenuLoadUrl, which
			// targets the toolbar web view.
			MenuWebView.RegisterCallback("LoadUrlInMainMenu", LoadUrlInMainMenu);
			
			FooterWebView = new TPHybridWebView( Serializer ){
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				//Created Local HTML
				Uri = TPCommons.GetLocalWebViewURL("FooterMenu.html"),
				Opacity = 0.0
			};
			
			//Register Main Menu Callback
			FooterWebView.RegisterCallback("MenuLoadUrl", MenuLoadUrl);
			
			
		 	// Runs on every footer load, including the reloads in ShowFooterMenu, so the footer
		 	// reflects the login state at that moment.
		 	FooterWebView.LoadFinished += delegate {								
					FooterWebView.CallJsFunction(TPAppSession.IsUserLoggedIn() ?"userLoggedIn":"userLoggedOut", String.Empty);
			};
			
			
			// For a 400 by 800 parent, the toggle is 80 by 680 at the top left, the menu area is
			// 320 by 680 at x 80, and the footer is 400 by 120 at y 680.
			Children.Add(
				MenuToggle, 
				Constraint.RelativeToParent((parent) =>{ return 0; }),
				Constraint.RelativeToParent((parent) =>{ return 0; }), 
				Constraint.RelativeToParent((parent) =>{ return parent.Width * 0.2; }), 
			    Constraint.RelativeToParent((parent) =>{ return parent.Height * 0.85; })
			);
			
			MenuActivityIndicator = new TPActivityIndicator(){
				BackgroundColor = Color.FromRgba(0,0,0,1),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				IsVisible = true,
				IsRunning = false,				
			};
			
			// Added before MenuWebView, so it sits underneath in the same rectangle and shows
			// through only when the menu is dimmed.
			Children.Add(
				MenuActivityIndicator,
				Constraint.RelativeToParent((parent) =>{ return parent.Width * 0.2; }),
				Constraint.RelativeToParent((parent) =>{ return 0; }), 
				Constraint.RelativeToParent((parent) =>{ return parent.Width * 0.8; }), 
			    Constraint.RelativeToParent((parent) =>{ return parent.Height * 0.85; })
			);
			
			Children.Add(
				MenuWebView, 
				Constraint.RelativeToParent((parent) =>{ return parent.Width * 0.2; }),
				Constraint.RelativeToParent((parent) =>{ return 0; }), 
				Constraint.RelativeToParent((parent) =>{ return parent.Width * 0.8; }), 
			    Constraint.RelativeToParent((parent) =>{ return parent.Height * 0.85; })
			);
			
			MenuWebView.LoadFinished += delegate{
				
				// As the Default action this runs on every platform, sending the web view size in
				// points to the page.
				Device.OnPlatform(Default: ()=>{
					MenuWebView.CallJsFunction("TPMApp.resizeWindow", new double[] { this.MenuWebView.Width, this.MenuWebView.Height });					
				});
				
				// Passes the push notification setting so the menu page can show its current
				// state.
				MenuWebView.CallJsFunction("TPMApp.togglePushNotification", TPCommons.IsPushNotificationsAllowedYN() );
				HideMenuActivityIndicator();
				// Read by the 45-second timer started in CheckNetwork.
				App.MenuWebViewLoaded = true;
			};
			
			Children.Add(
				FooterWebView, 
				Constraint.RelativeToParent((parent) =>{ return 0; }), 
				Constraint.RelativeToParent((parent) =>{ return parent.Height * 0.85; }), 
				Constraint.RelativeToParent((parent) =>{ return parent.Width; }), 
			    Constraint.RelativeToParent((parent) =>{ return parent.Height * 0.15; })
			);
		}		
		
		private TPHybridWebView FooterWebView { get; set; }
		
		private TPHybridWebView MenuWebView { get; set; }
		
		public TPActivityIndicator MenuActivityIndicator { get; set; }
		
			
		/// <summary>
		/// Closes the menu, then loads the requested local page into the app-wide toolbar web view.
		/// The work is posted to the main thread because it changes UI state.
		/// </summary>
		public void MenuLoadUrl (string url) {
			Device.BeginInvokeOnMainThread(() => {
	        	ParentPage.ToggleMenu(String.Empty);				
				App.ToolbarWebView.Uri = TPCommons.GetLocalWebViewURL( url );
	        });
		}
				
		/// <summary>
		/// Lowers the menu's opacity so the running spinner behind it becomes visible.
		/// </summary>
		public void ShowMenuActivityIndicator(){
			MenuActivityIndicator.IsRunning = true;
			MenuWebView.Opacity = 0.5;	
		}
		
		public void HideMenuActivityIndicator(){
			MenuWebView.Opacity = 1;
			MenuActivityIndicator.IsRunning = false;
		}
		
		public async void LoadUrlInMainMenu( string url )
		{			
			Device.BeginInvokeOnMainThread(async () => {					
	        	// Blanking the URL first means the target is assigned fresh, even when it equals
	        	// the page already shown.
	        	MenuWebView.Uri = TPCommons.GetLocalWebViewURL(String.Empty);		    		
	    		MenuWebView.Uri = TPCommons.GetLocalWebViewURL(url);
	    		
	    		if( TPCommons.isRemoteUri( url ) ){
	    			await CheckNetwork();
	    		}
			});
		}
		
		
		/// <summary>
		/// Returns false without starting the timer if the device reports no connection, or if the
		/// menu host does not answer on port 80 within 10000 ms. In both cases it shows the shared
		/// network error. Otherwise it returns true once the one-shot timer is armed.
		/// </summary>
		protected async Task<bool> CheckNetwork(){
			bool isNetworkUp = true;
			ShowMenuActivityIndicator();
			// Cleared before the first await, so only this page's LoadFinished sets it again.
			App.MenuWebViewLoaded = false;
			
			Plugin.Connectivity.CrossConnectivity.Dispose();
							
			isNetworkUp = Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
			if( !isNetworkUp ){
				TPHybridWebView.DisplayNetworkError();
				return false;	
			}
										
			isNetworkUp = await Plugin.Connectivity.CrossConnectivity.Current.IsRemoteReachable( MenuWebView.Uri.Host , 80, 10000);
			
			if( !isNetworkUp ){
				TPHybridWebView.DisplayNetworkError();
				return false;	
			}
										
			// Returning false makes the timer fire only once.
			Device.StartTimer( TimeSpan.FromSeconds(45),
			() => {
				if( !App.MenuWebViewLoaded )
					TPHybridWebView.DisplayNetworkError();
				return false;
				}
			);
			
			return true;
		}
				
		async public void ShowFooterMenu()
		{
        	// Reloads the footer so its LoadFinished handler sends the current login state again,
        	// then fades it in over 250 ms.
        	FooterWebView.Uri = TPCommons.GetLocalWebViewURL(String.Empty);
    		FooterWebView.Uri = TPCommons.GetLocalWebViewURL("FooterMenu.html");
			
			await FooterWebView.FadeTo(1, 250);
			
			Device.OnPlatform(iOS: (() => {//Fix Bug where scrolling becomes impossible for webview which starts out off-screen				
				//Delay it so that scroll will work but no display will be made			
				Device.StartTimer(TimeSpan.FromSeconds(0.25),
					() => {
						FooterWebView.Uri = TPCommons.GetLocalWebViewURL(String.Empty);
			    		FooterWebView.Uri = TPCommons.GetLocalWebViewURL("FooterMenu.html");
						return false;	
						}
					);				
			}));
		}
		
		async public void HideFooterMenu()
		{
			// Fading to 0 leaves the footer in the layout with its size unchanged.
			await FooterWebView.FadeTo(0, 250);	
		}
	}
}
