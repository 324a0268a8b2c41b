/*
 * Builds the app's welcome screen: a hybrid web view showing a carousel page fills the screen
 * above a 40-unit bar of two buttons, all wrapped in a popup layout so a sign-up form can be laid
 * over it. Whether the user is visiting for the first time decides both the carousel file and the
 * labels and click handlers that BaseButtons attaches. The buttons and the carousel's GoToProduct
 * callback lead to other pages through navigation. The first-visit sign-up button instead shows a
 * SignUpView inside WelcomePopup, and that view later dismisses it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using XLabs.Serialization.JsonNET;

using GalviMex.Components;
using GalviMex.Pages;
using XLabs.Forms.Controls;

namespace GalviMex.Pages
{
    public class WelcomePage : TPMasterContentPage
    {
        public WelcomePage() : base()
        {
            // The first-visit flag is captured before SetUserLastVisitTime runs, so the carousel
            // and buttons use the value as it stood when the page opened.
            bool IsUserFirstTimeVisit = TPAppSession.IsUserFirstTimeVisit();
            TPAppSession.SetUserLastVisitTime();
            TPCommons.AppLog("IsUserFirstTimeVisit : " + IsUserFirstTimeVisit.ToString());

            string WelcomeCarouselFileName = (IsUserFirstTimeVisit == true) ? "WelcomeCarousel-FirstTime.html" : "WelcomeCarousel.html";

            var jsonSerializer = new JsonSerializer();

            // The serializer is handed to the hybrid web view, and the two callbacks registered
            // below are names that the loaded page's script can call back into.
            var WelcomeCarousel = new TPHybridWebView(jsonSerializer)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black,
                Uri = TPCommons.GetLocalWebViewURL(WelcomeCarouselFileName)


            };

            WelcomeCarousel.RegisterCallback("AlertCallback", AlertCallback);
            WelcomeCarousel.RegisterCallback("GoToProduct", GoToProduct);

            // BaseButtons always returns exactly two views, so indexes 0 and 1 exist. Its click
            // handlers read WelcomePopup only when clicked, and by then the constructor has
            // assigned it below.
            IList<View> BaseButtonsLayout = this.BaseButtons(IsUserFirstTimeVisit);

            StackLayout ButtonsLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                HeightRequest = 40,
                Children = {
                    BaseButtonsLayout[0],
                    BaseButtonsLayout[1]
                }
            };

            RelativeLayout stacked = new RelativeLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

            };

            // The carousel takes the full width and the parent's height minus 40, and the bar
            // starts at height minus 40 with height 40; on a 600-unit-tall page the carousel spans
            // 0 to 560 and the buttons 560 to 600. The 40 here, on the next line and in
            // HeightRequest above must change together.
            stacked.Children.Add(WelcomeCarousel, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.RelativeToParent(parent => { return parent.Height - 40; }));
            stacked.Children.Add(ButtonsLayout, Constraint.RelativeToParent(parent => { return 0; }), Constraint.RelativeToParent(parent => { return parent.Height - 40; }), Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.RelativeToParent(parent => { return 40; })); ;
            WelcomePopup = new PopupLayout { Content = stacked };

            this.Content = WelcomePopup;

        }

        /// <summary>
        /// The layout that hosts the whole page; it is also handed to SignUpView so the form can
        /// dismiss itself from the same popup.
        /// </summary>
        private PopupLayout WelcomePopup { get; set; }


        /// <summary>
        /// Builds the two bar buttons and wires their handlers by case. On a first visit they read
        /// SIGN UP NOW and SKIP. A returning, logged-in user sees Hi plus the stored FullName and
        /// BROWSE PRODUCTS. Otherwise they read LOGIN OR SIGN UP and BROWSE AS A GUEST. The list
        /// order is Button1 then Button2, which the constructor relies on.
        /// </summary>
        public IList<View> BaseButtons(bool IsUserFirstTimeVisit)
        {



            string Button1Str = (IsUserFirstTimeVisit == true) ? "SIGN UP NOW" : "LOGIN OR SIGN UP";

            if ((IsUserFirstTimeVisit == false) && (TPAppSession.IsUserLoggedIn()))
            {
                Dictionary<string, string> userProfileDictionnary = TPAppSession.UserProfile();
                string fullName;
                // A profile without FullName yields the label "Hi " with nothing after it.
                string userFullName = (userProfileDictionnary.TryGetValue("FullName", out fullName)) ? fullName : string.Empty;
                Button1Str = "Hi " + userFullName;
            }
            Button Button1 = new Button
            {
                Text = Button1Str,
                BackgroundColor = Color.FromHex("58595B"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 0.5,
                BorderWidth = 0.5,
                BorderColor = Color.FromHex("222426"),
                FontSize = Device.GetNamedSize(NamedSize.Small, this),
                BorderRadius = 0

            };


            string Button2Str = (IsUserFirstTimeVisit == true) ? "SKIP" : "BROWSE AS A GUEST";

            if ((IsUserFirstTimeVisit == false) && (TPAppSession.IsUserLoggedIn()))
            {
                Button2Str = "BROWSE PRODUCTS";
            }

            Button Button2 = new Button
            {
                Text = Button2Str,
                BackgroundColor = Color.FromHex("58595B"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 0.5,
                BorderWidth = 0.5,
                BorderColor = Color.FromHex("222426"),
                FontSize = Device.GetNamedSize(NamedSize.Small, this),
                BorderRadius = 0
            };

            if (IsUserFirstTimeVisit == true)
            {
                Button1.Clicked += delegate
                {
                    var SignUpForm = new Views.SignUpView(WelcomePopup);


                    // The sign-up form covers the whole welcome layout at full parent width and
                    // height instead of navigating away, so dismissing it returns to the carousel.
                    WelcomePopup.ShowPopup(SignUpForm, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.RelativeToParent(parent => { return parent.Height; }));



                };

                Button2.Clicked += delegate
                {

                    TPNavigationPage nextPage = new TPNavigationPage(new AlreadyMemberIntroPage());
                    NavigationPage.SetHasNavigationBar(nextPage, false);
                    NavigationPage.SetHasBackButton(nextPage, false);
                    // The welcome page is popped before the next page is pushed; neither call is
                    // awaited, so both navigations are only started here, in that order.
                    Navigation.PopAsync();
                    Navigation.PushAsync(nextPage);



                };
            }
            else
            {

                Button1.Clicked += delegate
                {
                    // Login state is checked again at click time, so for a user who is logged in
                    // this button does nothing even though its label greets them.
                    if (!TPAppSession.IsUserLoggedIn())
                    {
                        TPNavigationPage nextPage = new TPNavigationPage(new LoginSignUpPage(false));
                        NavigationPage.SetHasNavigationBar(nextPage, false);
                        NavigationPage.SetHasBackButton(nextPage, false);
                        Navigation.PopAsync();
                        Navigation.PushAsync(nextPage);

                    }

                };
                Button2.Clicked += delegate
                {
                    TPNavigationPage nextPage = new TPNavigationPage(new ToolbarPage(productUrl: "ProductsAccordion.html", pageTitle: "PRODUCTS"));
                    NavigationPage.SetHasNavigationBar(nextPage, false);
                    NavigationPage.SetHasBackButton(nextPage, false);
                    Navigation.PopAsync();
                    Navigation.PushAsync(nextPage);

                };
            }

            IList<View> ButtonsLayout = new List<View>();
            ButtonsLayout.Add(Button1);
            ButtonsLayout.Add(Button2);
            return ButtonsLayout;
        }





        public void AlertCallback(string t)
        {
        }




        /// <summary>
        /// The carousel's script invokes this and the value is passed straight through as
        /// productUrl. The method moves to the main thread to navigate and, unlike the bar buttons,
        /// pushes without popping, so the welcome page stays beneath the product page.
        /// </summary>
        public void GoToProduct(string productUrl)
        {
            Device.BeginInvokeOnMainThread(
            () =>
            {
                TPNavigationPage nextActivity = new TPNavigationPage(new ToolbarPage(productUrl: productUrl, pageTitle: "PRODUCTS"));
                NavigationPage.SetHasNavigationBar(nextActivity, false);
                NavigationPage.SetHasBackButton(nextActivity, false);
                Navigation.PushAsync(nextActivity);
            });

        }


    }


}
