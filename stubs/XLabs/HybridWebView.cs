// Stand-in for XLabs.Forms.Controls.HybridWebView (XLabs.Forms): a web view element whose page script
// calls the registered C# callbacks by name, and whose JavaScript calls go to whatever shows the page.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using XLabs.Serialization;

namespace XLabs.Forms.Controls
{
	public class HybridWebView : View
	{
		public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(Uri), typeof(HybridWebView));

		readonly IJsonSerializer jsonSerializer;
		readonly Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();

		public EventHandler LoadFinished;

		public event EventHandler<EventArgs<Uri>> Navigating;

		/// <summary>
		/// Raised with the text of each JavaScript call, for the side that shows the page.
		/// </summary>
		public event EventHandler<string> JavaScriptSent;

		public HybridWebView(IJsonSerializer jsonSerializer)
		{
			this.jsonSerializer = jsonSerializer;
		}

		public Uri Uri
		{
			get { return (Uri)GetValue(UriProperty); }
			set { SetValue(UriProperty, value); }
		}

		public void RegisterCallback(string name, Action<string> action)
		{
			callbacks[name] = action;
		}

		public bool Registers(string name)
		{
			return callbacks.ContainsKey(name);
		}

		/// <summary>
		/// Builds name(arg1,arg2), each argument as JSON.
		/// </summary>
		public void CallJsFunction(string funcName, params object[] parameters)
		{
			JavaScriptSent?.Invoke(this, funcName + "(" + string.Join(",", parameters.Select(jsonSerializer.Serialize)) + ")");
		}

		/// <summary>
		/// What the page's Native(name, data) does: runs the callback registered under that name.
		/// </summary>
		public void OnPageCall(string name, string data)
		{
			Action<string> callback;
			if (callbacks.TryGetValue(name, out callback))
				callback(data);
		}

		public void OnNavigating(Uri uri)
		{
			Navigating?.Invoke(this, new EventArgs<Uri>(uri));
		}

		public void OnLoadFinished()
		{
			LoadFinished?.Invoke(this, System.EventArgs.Empty);
		}
	}
}
