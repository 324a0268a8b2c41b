/*
 * Contract to make the soft keyboard either pan or resize the view.
 */
using Xamarin.Forms;

namespace GalviMex
{
	public interface ITPService { 
		void SoftKeyboardPan();
		void SoftKeyboardResize();
	}
}
