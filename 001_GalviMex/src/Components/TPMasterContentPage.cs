/*
 * A base page that registers each new instance as App.CurrentPage and, on disappearing, drops its
 * content on Android and forces a garbage collection.
 */
using System;
using Xamarin.Forms;

namespace GalviMex.Components{
	public class TPMasterContentPage : ContentPage {
		public TPMasterContentPage(){
			//Update App CurrentPage
			App.CurrentPage = this;			
		}
		protected override void OnAppearing(){
			base.OnAppearing ();
		}

		protected override void OnDisappearing(){
			
			base.OnDisappearing ();
			Device.OnPlatform( ()=>{},
			    ()=>{
				    Content = null;
			    },
			    ()=>{},
			    ()=>{} 			 
			);
			System.GC.Collect();
		}
	}
}
