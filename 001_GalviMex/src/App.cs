using System;
using Xamarin.Forms;
using System.Collections.Generic;
using GalviMex.Pages;
using GalviMex.Components;

namespace GalviMex
{
	/// <summary>
	/// Root application: holds the shared navigation, loading indicator and web view state as
	/// statics, so one App instance is assumed for the process.
	/// </summary>
	public class App : Application
	{

		public static INavigation Navigation;

		public App ()
		{
			
			var page = new TPNavigationPage (new WelcomePage ());
			TPMainActivityIndicator = new TPActivityIndicator ();
			MainPage = page;
			// Captured from the first MainPage; TPHybridWebView.DisplayNetworkError points it at the
			// page that replaces it.
			Navigation = MainPage.Navigation;
		}

		public static TPHybridWebView ToolbarWebView { get; set; }

		public static TPActivityIndicator TPMainActivityIndicator { get; set; }

		public static Page CurrentPage { get; set; }

		public static Dictionary<string,TPHybridWebView> CreatedWebViews { get; set; }

		public static double[] CurrentLocation { get;  set; }

		public static string AppWebViewNotLoaded { get; set; }

		/// <summary>
		/// Starts true, so the menu web view counts as loaded until something clears the flag.
		/// </summary>
		public static Boolean MenuWebViewLoaded = true;

		protected override void OnStart ()
		{
			// Handle when your app starts
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}
	}
}
