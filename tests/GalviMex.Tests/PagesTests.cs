/*
 * Walks the app through its pages on a simulated Android device in one fixed order: first launch,
 * restart, login, guest browsing, help and directory pages. Each page is checked as it appears:
 * its web view reports it loaded, and every Native call in its Assets/Content file names something
 * that view registers.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using AndroidHost;
using Xunit;

namespace GalviMex.Tests
{
	public class PagesTests
	{
		// Each page loads in the web view that opens it, and calls only the Native names that
		// web view registers.
		[Fact]
		public void EveryPageLoadsAndCallsOnlyNamesItsWebViewRegisters()
		{
			var device = TestDevice.Launch();
			Check(device, "WelcomeCarousel-FirstTime.html");
			device.Tap("SKIP");
			Check(device, "AlreadyAMember.html");
			// The second launch expects the regular carousel instead of the first-time one.
			device.Restart();
			Check(device, "WelcomeCarousel.html");
			device.Tap("LOGIN OR SIGN UP");
			Check(device, "LoginSignUp.html");
			device.PageCalls("LoginSignUp.html", "BrowseAsGuest");
			Check(device, "ProductsAccordion.html");
			Check(device, "MainMenu.html");
			Check(device, "FooterMenu.html");
			// The shared script's calls reach the products view, where droidGoBack runs.
			Check(device, "ProductsAccordion.html", "tpmapp.js");
			device.PageCalls("ProductsAccordion.html", "ShowHelp", "Products");
			Check(device, "Help-Products.html");
			device.PageCalls("ProductsAccordion.html", "LoadUrl", "PocketDirectory.html");
			Check(device, "PocketDirectory.html");
			device.PageCalls("PocketDirectory.html", "LoadUrl", "PocketDirectory-Centre.html");
			Check(device, "PocketDirectory-Centre.html");
		}

		/// <summary>
		/// The file argument checks a different file, such as a shared script, against the web view
		/// showing the page.
		/// </summary>
		static void Check(AndroidDevice device, string page, string file = null)
		{
			var web = device.Web(page);
			Assert.True(web.Loaded, page + " did not load");
			var text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Content", file ?? page));
			// Only literal first arguments match: Native( 'ShowHelp' yields ShowHelp, while a name
			// held in a variable is not checked.
			foreach (Match call in Regex.Matches(text, @"Native\(\s*[""'](\w+)"))
				Assert.True(web.View.Registers(call.Groups[1].Value), (file ?? page) + " calls " + call.Groups[1].Value);
		}
	}
}
