/*
 * Keeps the login session and the last-visit time in Application.Current.Properties, the app's
 * persisted key/value store. EngageSession parses JSON into a TPAppSessionData and stores it under
 * "AppSession". IsUserLoggedIn and UserProfile read that entry back, and DoLogout removes it.
 * SetUserLastVisitTime writes a timestamp under "UserLastVisitTime", which IsUserFirstTimeVisit
 * checks. Each writer calls SavePropertiesAsync without awaiting it.
 */
using System;
using System.Collections.Generic;

namespace GalviMex.Components {
	public class TPAppSessionData {
		public TPAppSessionData () {
		}
		public string SessionId {
			get;
			set; 
		}

		public Dictionary<string, string> UserProfile {
			get;
			set;
		}
	}

	public class TPAppSession {

		public TPAppSession () { 
		}

		public static void SetUserLastVisitTime(){
			// The "s" format gives a sortable local timestamp with no time zone, so any non-empty
			// value marks a returning user.
			string currentTime = string.Format("{0:s}", DateTime.Now);
			TPCommons.AppLog ("SetUserLastVisitTime : " + currentTime);
			Xamarin.Forms.Application.Current.Properties["UserLastVisitTime"] = currentTime;
			Xamarin.Forms.Application.Current.SavePropertiesAsync ();
		}

		/// <summary>
		/// If the JSON fails to parse, or is the literal null so that reading SessionId throws, a
		/// null session is stored, and IsUserLoggedIn then reports false.
		/// </summary>
		public static void EngageSession(string AppSessionData) {
			try {
				TPAppSessionData userData = Newtonsoft.Json.JsonConvert.DeserializeObject<TPAppSessionData> (AppSessionData);
				Xamarin.Forms.Application.Current.Properties["AppSession"] = userData;
				TPCommons.AppLog("Log In Successful -> Session ID received: " + !String.IsNullOrEmpty(userData.SessionId));
			} catch (Exception e) { 
				Xamarin.Forms.Application.Current.Properties["AppSession"] = null;
				TPCommons.AppLog("Error While Parsing Login Data: " + e.Message);
			} 
			TPCommons.AppLog ("Session Engaged!");
			Xamarin.Forms.Application.Current.SavePropertiesAsync ();
		}

		/// <summary>
		/// Returns false when the key is missing, the stored session is null (reading SessionId
		/// throws and the exception is caught) or SessionId is empty.
		/// </summary>
		public static bool IsUserLoggedIn(){
			try {
				TPAppSessionData UserData = (TPAppSessionData)Xamarin.Forms.Application.Current.Properties ["AppSession"];

				TPCommons.AppLog("GetSessionId: " + (String.IsNullOrEmpty(UserData.SessionId) ? "none" : "set"));
				return (!UserData.Equals(null) && !String.IsNullOrEmpty(UserData.SessionId)) ? true : false;
			} catch (Exception e) {
				TPCommons.AppLog("Unable to get UserAppSessionData: " + e.Message);
				return false;
			}
		}

		public static bool IsUserFirstTimeVisit() {
			try {
				// A missing key throws and is caught, so a user with no recorded visit counts as a
				// first-time visitor.
				string UserLastVisitTime = (string)Xamarin.Forms.Application.Current.Properties ["UserLastVisitTime"];
				TPCommons.AppLog("GetUserLastVisitTime: " + UserLastVisitTime);
				return(String.IsNullOrEmpty(UserLastVisitTime)) ? true : false;
			} catch (Exception e) {
				TPCommons.AppLog("Unable to get UserLastVisitTime: " + e.Message);
				return true;
			}
		}

		public static Dictionary<string, string> UserProfile() {
			// The login check has already shown that the key exists and holds a session, so this
			// second lookup does not throw; the profile itself may still be null.
			if (IsUserLoggedIn () == true) {
				TPAppSessionData UserData = (TPAppSessionData)Xamarin.Forms.Application.Current.Properties ["AppSession"];
				return UserData.UserProfile;
			}
			return null;
		}

		public static void DoLogout(String x = "") {
			try {
				// If no session is stored, or it is null, this line or the next throws before
				// Remove, so nothing is removed or saved and only the error is logged.
				TPAppSessionData UserData = (TPAppSessionData)Xamarin.Forms.Application.Current.Properties ["AppSession"];
				TPCommons.AppLog ("~~~~~~~~~~~~Logging out User, session present: " + !String.IsNullOrEmpty (UserData.SessionId));
				Xamarin.Forms.Application.Current.Properties.Remove ("AppSession");
				Xamarin.Forms.Application.Current.SavePropertiesAsync ();
			} catch (Exception e) {
				TPCommons.AppLog ("Unable to get UserAppSessionData: " + e.Message);
			}
		}

	}

}
