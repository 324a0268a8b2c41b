/*
 * A button that uses the FontAwesome font on iOS and the platform default elsewhere.
 */
using Xamarin.Forms;

namespace GalviMex.Components
{
	public class FAButton : Xamarin.Forms.Button
	{
		public FAButton ()
		{
			FontFamily = Device.OnPlatform<string> (
				iOS: "FontAwesome",
				Android: null,
				WinPhone: null
			);
		}
	}
}
