// Stand-in for Xamarin.Android (Android.*, Java.Lang, Java.Interop): Android is a device here and is not rebuilt.
// These are only the members that the Android head calls; AndroidDevice runs them.
using System;

namespace Java.Lang
{
	public class Object
	{
		readonly Object[] items;

		public Object()
		{
		}

		Object(Object[] items)
		{
			this.items = items;
		}

		// A Java array of objects, as a file chooser's callback takes it.
		public static implicit operator Object(Object[] items)
		{
			return items == null ? null : new Object(items);
		}

		public override string ToString()
		{
			return items == null ? base.ToString() : string.Join(",", (object[])items);
		}
	}
}

namespace Java.Interop
{
	// Exposes a method to Java, where the base class doesn't declare it.
	[AttributeUsage(AttributeTargets.Method)]
	public class ExportAttribute : Attribute
	{
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string uriString;

		Uri(string uriString)
		{
			this.uriString = uriString;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public override string ToString()
		{
			return uriString;
		}
	}
}

namespace Android.OS
{
	public class Bundle
	{
	}

	public static class Build
	{
		public static class VERSION
		{
			// The device runs Android 5.1; a test may set another release.
			public static string Release = "5.1";
		}
	}
}

namespace Android.Views
{
	public enum SoftInput
	{
		AdjustResize = 16,
		AdjustPan = 32
	}

	public class Window
	{
		public SoftInput SoftInputMode { get; private set; }

		public void SetSoftInputMode(SoftInput mode)
		{
			SoftInputMode = mode;
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Keyboard = 16,
		KeyboardHidden = 32,
		Orientation = 128,
		ScreenSize = 1024
	}

	public enum ScreenOrientation
	{
		Portrait = 1
	}
}

namespace Android.Content
{
	public class Context
	{
	}

	public class Intent
	{
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";

		public Intent(string action = null)
		{
			Action = action;
		}

		public string Action { get; private set; }

		public string Type { get; private set; }

		public Intent Target { get; private set; }

		public Android.Net.Uri Data { get; set; }

		public string DataString
		{
			get { return Data?.ToString(); }
		}

		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		/// <summary>
		/// Unlike Android, this stub ignores the title and keeps the target in Target; Android puts
		/// both in the chooser intent's extras.
		/// </summary>
		public static Intent CreateChooser(Intent target, string title)
		{
			return new Intent("android.intent.action.CHOOSER") { Target = target };
		}
	}
}

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Views.SoftInput WindowSoftInputMode { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Activity : Android.Content.Context
	{
		public Android.Views.Window Window { get; } = new Android.Views.Window();

		// What the activity last started for a result, for the host to answer.
		internal Android.Content.Intent StartedIntent;
		internal int StartedRequestCode;

		protected virtual void OnCreate(Android.OS.Bundle bundle)
		{
		}

		public virtual void OnBackPressed()
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
		{
		}

		/// <summary>
		/// This stub starts nothing, unlike Android: it only records the intent and the request
		/// code.
		/// </summary>
		public void StartActivityForResult(Android.Content.Intent intent, int requestCode)
		{
			StartedIntent = intent;
			StartedRequestCode = requestCode;
		}

		internal void Create(Android.OS.Bundle bundle)
		{
			OnCreate(bundle);
		}

		internal void ActivityResult(Result resultCode, Android.Content.Intent data)
		{
			OnActivityResult(StartedRequestCode, resultCode, data);
		}
	}
}

namespace Android.Webkit
{
	public interface IValueCallback
	{
		void OnReceiveValue(Java.Lang.Object value);
	}

	public class WebChromeClient : Java.Lang.Object
	{
		public class FileChooserParams
		{
		}

		public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
		{
			return false;
		}
	}

	public class WebView
	{
		public WebChromeClient WebChromeClient { get; private set; }

		public void SetWebChromeClient(WebChromeClient client)
		{
			WebChromeClient = client;
		}
	}
}
