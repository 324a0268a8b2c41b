/*
 * Checks the app's string rules directly, with no device: how help keys are formed and how page
 * addresses are classed.
 */
using GalviMex;
using GalviMex.Components;
using Xunit;

// The app keeps its state in statics, and the device in Xamarin.Forms' statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalviMex.Tests
{
	public class RulesTests
	{
		[Fact]
		public void HelpKeysAndPageAddressesFollowTheirRules()
		{
			Assert.Equal("HelpShown_claims_new_form", TPHelpPopup.GenerateHelpKey("claims/new-form"));
			// Per these cases, '/' and '-' become '_' while the space and '!' are dropped, so "
			// a--b!" gives a__b.
			Assert.Equal("HelpShown_a__b", TPHelpPopup.GenerateHelpKey(" a--b!"));

			Assert.True(TPCommons.isRemoteUri("https://www.insurer.example/sign-up/"));
			Assert.True(TPCommons.isRemoteUri("http://host/page"));
			Assert.False(TPCommons.isRemoteUri("ProductsAccordion.html"));

			Assert.True(TPCommons.isPocketDirectoryMap("PocketDirectory-Centre.html"));
			// Only the Centre page counts as a directory map.
			Assert.False(TPCommons.isPocketDirectoryMap("PocketDirectory.html"));
		}
	}
}
