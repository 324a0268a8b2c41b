/*
 * Builds the full-screen sign-up overlay that WelcomePage shows inside its popup. It stacks, in
 * this order, a hybrid web view loading a remote sign-up page, a close button in the top-right
 * corner and the app's shared activity indicator. The close button dismisses the popup passed to
 * the constructor. The page's script can call ContinueAfterRegistration to move on to the products
 * page.
 */
using System;
using Xamarin.Forms;
using XLabs.Serialization;
using XLabs.Serialization.JsonNET;
using XLabs.Forms.Controls;
using GalviMex.Components;
using GalviMex.Pages;



namespace GalviMex.Views
{
    public class SignUpView : RelativeLayout
    {

        private PopupLayout parentPopup {get;set;}

        public SignUpView(PopupLayout pPopup)
            : base()
        {

            // Kept so the close button can dismiss the same popup that showed this view.
            parentPopup = pPopup;

            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.Opacity = 0.95;

            this.BackgroundColor = Color.Black;

            var jsonSerializer = new JsonSerializer();

            var SignUpHtml = new TPHybridWebView(jsonSerializer)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black,
                Uri = TPCommons.GetLocalWebViewURL("https://www.insurer.example/sign-up/")
            };

            // The handler below captures this flag, so the indicator is hidden only on the first
            // LoadFinished; later loads inside the web view leave it alone.
            bool pageLoaded = false;

            SignUpHtml.LoadFinished += delegate
            {
                if (pageLoaded == false)
                {
                    pageLoaded = true;
                    TPCommons.HideActivityIndicator();
                }

            };


            SignUpHtml.RegisterCallback("ContinueAfterRegistration", ContinueAfterRegistration);


            Button closeButton = new Button()
            {
                WidthRequest = 48,
                HeightRequest = 48,
                BorderColor = Color.Transparent,
                BorderRadius = 0,
                BackgroundColor = Color.Transparent,
                FontSize =16,
                Text = "x",
                TextColor = Color.White
            };

            closeButton.Clicked += delegate
            {
                parentPopup.DismissPopup();
            };

            // Children added later draw on top, so the close button sits above the web view and
            // the indicator above both.
            this.Children.Add(
                SignUpHtml
                , Constraint.Constant(0), Constraint.Constant(0)
                , Constraint.RelativeToParent(parent => { return parent.Width; })
                , Constraint.RelativeToParent(parent => { return parent.Height; }) );
            // The 48-unit square is placed at width minus 48 on the top edge, so on a 320-wide
            // overlay it spans x 272 to 320.
            this.Children.Add(closeButton, Constraint.RelativeToParent(parent => { return parent.Width - 48; }), Constraint.RelativeToParent(parent => { return 0; }), Constraint.Constant(48), Constraint.Constant(48));
            this.Children.Add(App.TPMainActivityIndicator, Constraint.RelativeToParent(parent => { return 0; }), Constraint.RelativeToParent(parent => { return 0; }), Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.RelativeToParent(parent => { return parent.Height; }));

        }

        /// <summary>
        /// Takes no data from its argument. On the main thread it pushes the products page through
        /// this view's own Navigation, without dismissing the popup first.
        /// </summary>
        public void ContinueAfterRegistration(string unusedT)
        {
            
            Device.BeginInvokeOnMainThread(
            () =>
            {
                TPNavigationPage nextActivity2 = new TPNavigationPage(new ToolbarPage(productUrl: "ProductsAccordion.html", pageTitle: "PRODUCTS"));
                NavigationPage.SetHasNavigationBar(nextActivity2, false);
                NavigationPage.SetHasBackButton(nextActivity2, false);
                Navigation.PushAsync(nextActivity2);


            });
            return;
            

        }

    }

}
