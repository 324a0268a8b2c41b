using System;
using System.Linq;
using Android.Views;
using AndroidHost;
using GalviMex.Components;
using GalviMex.Pages;
using Geolocator.Plugin;
using Geolocator.Plugin.Abstractions;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace GalviMex.Tests
{
	public class JobsTests
	{
		/// <summary>
		/// A session in the form pages pass it; its FullName later shows as the welcome button's
		/// greeting and in TPAppSession.UserProfile().
		/// </summary>
		const string Session = "{\"SessionId\":\"s-1\",\"UserProfile\":{\"FullName\":\"Ana Ruiz\"}}";
		/// <summary>
		/// The alert's title and message, joined with ": " as AndroidDevice records them.
		/// </summary>
		const string NetworkAlert = "No/Very Slow Internet Connection: Please check your internet connection and try again";

		[Fact]
		public void WelcomeScreenFitsReturningAndLoggedInVisitsAndOpensProducts()
		{
			var device = TestDevice.Launch();
			// A restart keeps Application.Properties on the device, so this second launch is a
			// returning visit, with WelcomeCarousel.html and its own buttons.
			device.Restart();
			Assert.Equal("page: WelcomePage\nweb view: file:///android_asset/Content/WelcomeCarousel.html (loaded)\n"
				+ "button: LOGIN OR SIGN UP\nbutton: BROWSE AS A GUEST\n", device.Screen());

			// The session engaged here is still there after the restart, so the welcome screen
			// shows the greeting button.
			device.PageCalls("WelcomeCarousel.html", "EngageSession", Session);
			device.Restart();
			Assert.Contains("button: Hi Ana Ruiz\nbutton: BROWSE PRODUCTS\n", device.Screen());
			device.Tap("Hi Ana Ruiz");
			Assert.IsType<WelcomePage>(device.Top);

			// GoToProduct takes a page name; that page is a shipped asset, so it finishes loading.
			device.PageCalls("WelcomeCarousel.html", "GoToProduct", "ProductsAccordion.html");
			Assert.IsType<ToolbarPage>(device.Top);
			Assert.True(device.Web("ProductsAccordion.html").Loaded);
		}

		[Fact]
		public void SignUpPopupClosesAndContinuesToProducts()
		{
			var device = TestDevice.Launch();
			device.Tap("SIGN UP NOW");
			// The sign-up page is remote, and the device has no network, so it stays loading under
			// the popup's close button.
			Assert.Contains("web view: https://www.insurer.example/sign-up/ (loading)\nbutton: x\n", device.Screen());
			Assert.Contains("popup: SignUpView", device.Screen());
			device.Tap("x");
			Assert.DoesNotContain("popup:", device.Screen());

			// The popup opens again from the same button and goes on to products once the remote
			// page reports registration.
			device.Tap("SIGN UP NOW");
			device.PageCalls("sign-up/", "ContinueAfterRegistration");
			Assert.IsType<ToolbarPage>(device.Top);
		}

		[Fact]
		public void AlreadyAMemberLogsInOrBrowsesAsGuest()
		{
			var device = TestDevice.Launch();
			device.Tap("SKIP");
			Assert.IsType<AlreadyMemberIntroPage>(device.Top);
			device.PageCalls("AlreadyAMember.html", "DoLogin");
			Assert.IsType<LoginPage>(device.Top);

			Assert.IsType<ToolbarPage>(TestDevice.LaunchProducts().Top);
		}

		[Fact]
		public void LoginEngagesTheSessionUnlessItDoesNotParse()
		{
			var device = TestDevice.Launch();
			device.Tap("SKIP");
			device.PageCalls("AlreadyAMember.html", "DoLogin");
			// LoadUrl loads another remote address in the login page's view, which therefore stays
			// loading.
			device.PageCalls("login/", "LoadUrl", "https://www.insureportal.example/login/help/");
			Assert.Contains("web view: https://www.insureportal.example/login/help/ (loading)", device.Screen());

			// A redirect whose data is not JSON still goes on to products, but leaves the user
			// logged out.
			device.PageCalls("help/", "PostLoginRedirect", "{not json");
			Assert.IsType<ToolbarPage>(device.Top);
			Assert.False(TPAppSession.IsUserLoggedIn());

			// The footer menu leads back to the login page, where a redirect with a valid session
			// does log in.
			device.PageCalls("FooterMenu.html", "GoToLogin");
			device.PageCalls("login/", "PostLoginRedirect", Session);
			Assert.IsType<ToolbarPage>(device.Top);
			Assert.True(TPAppSession.IsUserLoggedIn());
		}

		[Fact]
		public void LoginOrSignUpPageSignsUpLogsInOrBrowsesAsGuest()
		{
			var device = TestDevice.Launch();
			// The restart gives the returning-visit screen, which is the one that offers LOGIN OR
			// SIGN UP.
			device.Restart();
			device.Tap("LOGIN OR SIGN UP");
			device.PageCalls("LoginSignUp.html", "DoSignUp");
			Assert.Contains("popup: SignUpView", device.Screen());
			device.Tap("x");
			device.PageCalls("LoginSignUp.html", "DoLogin");
			Assert.IsType<LoginPage>(device.Top);

			// Restarting again starts the guest path from the welcome screen.
			device.Restart();
			device.Tap("LOGIN OR SIGN UP");
			device.PageCalls("LoginSignUp.html", "BrowseAsGuest");
			Assert.IsType<ToolbarPage>(device.Top);
		}

		[Fact]
		public void ProductsPageLoadsPagesAndGoesBack()
		{
			var device = TestDevice.LaunchProducts();
			// A remote page opened from products stays loading, because the device has no network.
			device.PageCalls("ProductsAccordion.html", "LoadUrl", "https://www.insurer.example/claims/");
			Assert.Contains("web view: https://www.insurer.example/claims/ (loading)", device.Screen());

			// A map page hides the indicator when it loads, and the web view still tells it the platform,
			// as it told the products page before the remote page.
			device.PageCalls("claims/", "ShowActivityIndicator");
			device.PageCalls("claims/", "LoadUrl", "PocketDirectory-Centre.html");
			var map = device.Web("PocketDirectory-Centre.html");
			Assert.Equal(2, map.Scripts.Count(script => script == "TPMApp.detectPlatform(\"ANDROID\")"));
			Assert.False(App.TPMainActivityIndicator.IsVisible);

			device.PageCalls("PocketDirectory-Centre.html", "EngageSession", Session);
			// Logging out and going back ends the session and returns to the welcome page.
			device.PageCalls("PocketDirectory-Centre.html", "DoLogoutAndGoBack");
			Assert.False(TPAppSession.IsUserLoggedIn());
			Assert.IsType<WelcomePage>(device.Top);

			// The guest path reaches products again, and GoBack there returns to the welcome page.
			device.Tap("BROWSE AS A GUEST");
			device.PageCalls("ProductsAccordion.html", "GoBack");
			Assert.IsType<WelcomePage>(device.Top);
		}

		[Fact]
		public void MenuOpensLoadsPagesAndShowsTheLoginAndPushStates()
		{
			var device = TestDevice.LaunchProducts();
			// Opening the menu switches the window to pan, so the keyboard slides the screen
			// instead of resizing it.
			device.PageCalls("ProductsAccordion.html", "ToggleMenu");
			Assert.Equal(SoftInput.AdjustPan, device.Activity.Window.SoftInputMode);
			var menu = device.Web("MainMenu.html");
			var footer = device.Web("FooterMenu.html");
			// Scripts[^1] and [^2] are the last two scripts sent: the menu gets its size, then the
			// push state Y, while the footer is told that no one is logged in.
			Assert.Equal("TPMApp.togglePushNotification(\"Y\")", menu.Scripts[^1]);
			// The size is sent as a JSON array of the menu view's width and then its height.
			Assert.Equal("TPMApp.resizeWindow(" + JsonConvert.SerializeObject(new[] { menu.View.Width, menu.View.Height }) + ")", menu.Scripts[^2]);
			Assert.Equal("userLoggedOut(\"\")", footer.Scripts[^1]);

			// Blocking push notifications shows up as N only once the menu page is loaded again.
			device.PageCalls("MainMenu.html", "TogglePushNotificationState", "BLOCKED");
			device.PageCalls("MainMenu.html", "LoadUrlInMainMenu", "MainMenu.html");
			Assert.Equal("TPMApp.togglePushNotification(\"N\")", menu.Scripts[^1]);

			device.PageCalls("MainMenu.html", "MenuLoadUrl", "PocketDirectory.html");
			// MenuLoadUrl puts the window back to resizing for the loaded page.
			Assert.Equal(SoftInput.AdjustResize, device.Activity.Window.SoftInputMode);
			Assert.True(device.Web("PocketDirectory.html").Loaded);

			// After a session is engaged, reopening the menu tells the footer that the user is
			// logged in.
			device.PageCalls("PocketDirectory.html", "EngageSession", Session);
			device.PageCalls("PocketDirectory.html", "ToggleMenu");
			Assert.Equal("userLoggedIn(\"\")", footer.Scripts[^1]);
		}

		[Fact]
		public void HelpShowsOnceAndStaysHiddenAfterARestart()
		{
			var device = TestDevice.LaunchProducts();
			device.PageCalls("ProductsAccordion.html", "ShowHelp", "Products");
			Assert.True(device.Web("Help-Products.html").Loaded);
			device.PageCalls("Help-Products.html", "HideHelp");
			Assert.DoesNotContain("Help-Products.html", device.Screen());

			// The page's popup is reused, shown again, for another help id.
			device.PageCalls("ProductsAccordion.html", "ShowHelp", "Claims");
			// The help web view's parent is the popup itself, which is shown at 0.7 opacity.
			var popup = (TPHelpPopup)device.Web("Help-Claims.html").View.Parent;
			Assert.True(popup.IsVisible);
			Assert.Equal(0.7, popup.Opacity);

			// Products help was already seen, so after a restart and the guest path it does not
			// show again.
			device.Restart();
			device.Tap("BROWSE AS A GUEST");
			device.PageCalls("ProductsAccordion.html", "ShowHelp", "Products");
			Assert.DoesNotContain("Help-Products.html", device.Screen());
		}

		[Fact]
		public void PageCallbacksNavigate()
		{
			var device = TestDevice.LaunchProducts();
			device.PageCalls("ProductsAccordion.html", "ShowPage", "LoginPage");
			Assert.IsType<LoginPage>(device.Top);
			// GoToSignUp opens the sign-up popup over the login page, and GoPopAsync closes it
			// again.
			device.PageCalls("login/", "GoToSignUp");
			Assert.Contains("popup: SignUpView", device.Screen());
			device.PageCalls("sign-up/", "GoPopAsync");
			Assert.IsType<LoginPage>(device.Top);
			device.PageCalls("login/", "GoToLoginSignUp");
			Assert.DoesNotContain("popup:", device.Screen());
			device.PageCalls("LoginSignUp.html", "GoToLogin");
			Assert.IsType<LoginPage>(device.Top);
			device.PageCalls("login/", "GoHome");
			Assert.IsType<WelcomePage>(device.Top);

			// OpenBrowser hands the address to the platform, which records it in Browser.
			device.PageCalls("WelcomeCarousel.html", "OpenBrowser", "https://www.insurer.example/terms/");
			Assert.Equal("https://www.insurer.example/terms/", device.Browser.ToString());
		}

		[Fact]
		public void PageCallbacksKeepState()
		{
			var device = TestDevice.LaunchProducts();
			device.PageCalls("ProductsAccordion.html", "ShowActivityIndicator");
			Assert.True(App.TPMainActivityIndicator.IsVisible);
			device.PageCalls("ProductsAccordion.html", "HideActivityIndicator");
			Assert.False(App.TPMainActivityIndicator.IsVisible);

			device.PageCalls("ProductsAccordion.html", "jStorageSet", "{\"section\":\"home\"}");
			device.PageCalls("ProductsAccordion.html", "LoadUrl", "PocketDirectory.html");
			// The stored data reaches the next page's hybridWebViewLoaded as a JSON string, so the
			// expected script escapes its quotes twice.
			Assert.Contains("TPMApp.hybridWebViewLoaded(\"{\\\"section\\\":\\\"home\\\"}\")", device.Web("PocketDirectory.html").Scripts);

			device.PageCalls("PocketDirectory.html", "EngageSession", Session);
			Assert.Equal("Ana Ruiz", TPAppSession.UserProfile()["FullName"]);
			device.PageCalls("PocketDirectory.html", "DoLogout");
			Assert.False(TPAppSession.IsUserLoggedIn());

			// Set directly so that ClearCurrentLocation has something to clear.
			App.CurrentLocation = new double[] { 1, 2 };
			device.PageCalls("PocketDirectory.html", "ClearCurrentLocation");
			Assert.Null(App.CurrentLocation);
		}

		[Fact]
		public void MenuPageOnAnUnknownHostEndsOnTheWelcomeScreenWithTheAlert()
		{
			var device = TestDevice.LaunchProducts();
			device.PageCalls("ProductsAccordion.html", "ToggleMenu");
			// The .invalid domain is reserved and never resolves, so the menu page fails and the
			// app returns to the welcome screen with the alert.
			device.PageCalls("MainMenu.html", "LoadUrlInMainMenu", "http://nohost.invalid/menu");
			AssertOnWelcomeWithAlert(device);

			// Navigation goes on from the new welcome screen.
			device.PageCalls("WelcomeCarousel.html", "GoToLogin");
			Assert.IsType<LoginPage>(device.Top);
		}

		[Fact]
		public void MenuPageThatNeverLoadsEndsOnTheWelcomeScreenAfter45Seconds()
		{
			using var listener = TestDevice.Listen();
			var device = TestDevice.LaunchProducts();
			device.PageCalls("ProductsAccordion.html", "ToggleMenu");
			// The device loads only shipped assets, so this remote page never finishes and only
			// the timed check moves the app, after 45 seconds.
			device.PageCalls("MainMenu.html", "LoadUrlInMainMenu", "http://localhost/menu");
			AssertNetworkErrorAfter(device, 45);
		}

		[Fact]
		public void OnIOSARemotePageOnAnUnknownHostOrThatNeverLoadsEndsOnTheWelcomeScreen()
		{
			// On iOS, the products page's own LoadUrl gets the same handling; a page that never
			// loads waits 240 seconds.
			var device = TestDevice.LaunchProducts(Device.iOS);
			device.PageCalls("ProductsAccordion.html", "LoadUrl", "http://nohost.invalid/claims");
			AssertOnWelcomeWithAlert(device);

			using var listener = TestDevice.Listen();
			// A second launch is needed, as the first one ended on the welcome page.
			device = TestDevice.LaunchProducts(Device.iOS);
			device.PageCalls("ProductsAccordion.html", "LoadUrl", "http://localhost/claims");
			AssertNetworkErrorAfter(device, 240);
		}

		[Fact]
		public void OnIOSThePocketDirectoryIsSentTheDevicePosition()
		{
			// The geolocator reports this position, and the iOS pocket directory receives it as
			// latitude|longitude.
			CrossGeolocator.Current.Position = new Position { Latitude = 19.5, Longitude = -99.25 };
			var device = TestDevice.LaunchProducts(Device.iOS);
			device.PageCalls("ProductsAccordion.html", "LoadUrl", "PocketDirectory.html");
			// Advancing the clock fires the timer that sends the position.
			device.Advance(TimeSpan.FromSeconds(1));
			Assert.Equal("TPMApp.iOSShowPlaces(\"19.5|-99.25\")", device.Web("PocketDirectory.html").Scripts[^1]);
		}

		// Still on the products page a second before the check fires, then back on the welcome screen.
		static void AssertNetworkErrorAfter(AndroidDevice device, int seconds)
		{
			// The clock first runs to one second short, for example 44 of 45 seconds, so a check
			// that fired early would already fail the ToolbarPage assertion.
			device.Advance(TimeSpan.FromSeconds(seconds - 1));
			Assert.IsType<ToolbarPage>(device.Top);
			device.Advance(TimeSpan.FromSeconds(1));
			AssertOnWelcomeWithAlert(device);
		}

		static void AssertOnWelcomeWithAlert(AndroidDevice device)
		{
			Assert.IsType<WelcomePage>(device.Top);
			// Only the last alert is kept, so this checks the most recent one.
			Assert.Equal(NetworkAlert, device.Alert);
		}
	}
}
