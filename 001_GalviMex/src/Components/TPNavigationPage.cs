/*
 * Wraps a root page in a navigation page and hides the bar and back button when the root derives
 * from ContentPage or TPContentPage.
 */
using System.Reflection;
using Xamarin.Forms;

namespace GalviMex.Components
{
	public class TPNavigationPage : NavigationPage
	{
		public TPNavigationPage (Page root) : base (root)
		{
			if (root.GetType ().GetTypeInfo ().IsSubclassOf (typeof(ContentPage)) ||
			   root.GetType ().GetTypeInfo ().IsSubclassOf (typeof(TPContentPage))
			) {
				NavigationPage.SetHasNavigationBar (root, false);
				NavigationPage.SetHasBackButton (root, false);
			}


		}
	}
}
