/*
 * A popup layout whose background is black at 40 percent opacity, dimming whatever it covers.
 */
using Xamarin.Forms;
using XLabs.Serialization;
using XLabs.Serialization.JsonNET;
using XLabs.Forms.Controls;


namespace GalviMex.Components
{
    public class TPOverlayView : PopupLayout
    {

        public TPOverlayView()
            : base()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
        }

    }
}
