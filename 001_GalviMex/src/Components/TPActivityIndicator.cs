/*
 * An activity indicator styled as a white spinner on a mostly opaque black backdrop, hidden and
 * stopped until shown.
 */
using Xamarin.Forms;

namespace GalviMex.Components
{
	public class TPActivityIndicator : ActivityIndicator
	{
		public TPActivityIndicator()
		{	
			Color = Color.White;
			IsRunning = false;
			IsVisible = false;			
			Opacity = 1;
			BackgroundColor = Color.FromRgba(0.0,0.0,0.0,0.8);
		}
	}
}
