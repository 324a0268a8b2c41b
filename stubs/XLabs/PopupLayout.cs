// Stand-in for XLabs.Forms.Controls.PopupLayout (XLabs.Forms): shows its Content, and lays one popup
// view over it until DismissPopup.
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
	public class PopupLayout : ContentView
	{
		View content;

		public View Popup { get; private set; }

		public void ShowPopup(View popup, Constraint x, Constraint y, Constraint width, Constraint height)
		{
			DismissPopup();
			content = Content;
			var overlay = new RelativeLayout();
			Content = overlay;
			overlay.Children.Add(content, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(p => p.Width), Constraint.RelativeToParent(p => p.Height));
			overlay.Children.Add(popup, x, y, width, height);
			Popup = popup;
		}

		public void DismissPopup()
		{
			if (Popup == null)
				return;
			((RelativeLayout)Content).Children.Clear();
			Content = content;
			Popup = null;
		}
	}
}
