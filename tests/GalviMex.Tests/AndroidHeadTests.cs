using Android.App;
using Android.Content;
using Xunit;

namespace GalviMex.Tests
{
	public class AndroidHeadTests
	{
		[Fact]
		public void StartShowsTheFirstVisitWelcomeScreen()
		{
			var device = TestDevice.Launch();

			Assert.Equal("page: WelcomePage\n"
				+ "web view: file:///android_asset/Content/WelcomeCarousel-FirstTime.html (loaded)\n"
				+ "button: SIGN UP NOW\nbutton: SKIP\n", device.Screen());
			Assert.Equal(new[] { "TPMApp.detectPlatform(\"ANDROID\")", "TPMApp.hybridWebViewLoaded(\"\")", "TPMApp.doMobileSessionLogin(\"\")" },
				device.Web("WelcomeCarousel-FirstTime.html").Scripts);
		}

		[Fact]
		public void BackOnTheProductsPageGoesToItsScript()
		{
			var device = TestDevice.LaunchProducts();

			device.PressBack();

			Assert.Equal("TPMApp.droidGoBack(\"\")", device.Web("ProductsAccordion.html").Scripts[^1]);
		}

		[Theory]
		[InlineData("5.1", Result.Ok, "content://media/picked.jpg")]
		[InlineData("5.1", Result.Canceled, "null")]
		[InlineData("6.0", Result.Ok, "content://media/picked.jpg")]
		[InlineData("4.4", Result.Ok, "content://media/picked.jpg")]
		[InlineData("4.4", Result.Canceled, "null")]
		public void FileChooserAnswersThePageThroughTheActivity(string release, Result result, string received)
		{
			Android.OS.Build.VERSION.Release = release;
			try
			{
				var device = TestDevice.LaunchProducts();
				device.ChooseFile("ProductsAccordion.html");
				Assert.Equal(Intent.ActionGetContent, device.StartedIntent.Target.Action);

				device.AnswerActivity(result, new Intent { Data = Android.Net.Uri.Parse("content://media/picked.jpg") });

				Assert.Equal(received, device.Web("ProductsAccordion.html").FileChosen);
			}
			finally
			{
				// Release is static, so it is put back even when an assertion fails; otherwise
				// later tests would run on the other release.
				Android.OS.Build.VERSION.Release = "5.1";
			}
		}
	}
}
