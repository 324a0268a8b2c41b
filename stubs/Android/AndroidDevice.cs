// The stand-in Android device that the app runs on here. It is not rebuilt Android: it runs the main
// thread's queue, a clock for timers, the web views' page loads, and the host's side (launch, Back,
// taps, page-script calls, activity results and the screen as text) for the launcher and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XLabs.Forms;
using XLabs.Forms.Controls;

namespace AndroidHost
{
	public class AndroidDevice
	{
		internal static AndroidDevice Current;

		readonly Queue<Action> mainThread = new Queue<Action>();
		readonly List<Timer> timers = new List<Timer>();
		readonly Dictionary<HybridWebView, WebPage> webPages = new Dictionary<HybridWebView, WebPage>();
		readonly MainThread context;
		int pendingOperations;
		Assembly app;

		internal IDictionary<string, object> StoredProperties = new Dictionary<string, object>();

		public AndroidDevice()
		{
			context = new MainThread(this);
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Alert = alert.Title + ": " + alert.Message);
		}

		public Activity Activity { get; private set; }

		/// <summary>
		/// Android; a test may set iOS to run the shared code's iOS branches.
		/// </summary>
		public string RuntimePlatform { get; set; } = Device.Android;

		public TimeSpan Clock { get; private set; }

		public string Alert { get; private set; }

		public Uri Browser { get; internal set; }

		public Page Top
		{
			get
			{
				Page page = ((XFormsApplicationDroid)Activity).FormsApplication.MainPage;
				while (page is NavigationPage)
					page = ((NavigationPage)page).CurrentPage;
				return page;
			}
		}

		/// <summary>
		/// Starts the app's activity marked MainLauncher, as Android does.
		/// </summary>
		public void Launch(Assembly app)
		{
			this.app = app;
			Restart();
		}

		/// <summary>
		/// A new process of the app: what it saved in Application.Properties stays on the device.
		/// </summary>
		public void Restart()
		{
			Current = this;
			lock (mainThread)
				mainThread.Clear();
			timers.Clear();
			webPages.Clear();
			var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Run(() => {
				Activity = (Activity)Activator.CreateInstance(type);
				Activity.Window.SetSoftInputMode(type.GetCustomAttribute<ActivityAttribute>().WindowSoftInputMode);
				Activity.Create(null);
			});
		}

		public void PressBack()
		{
			Run(Activity.OnBackPressed);
		}

		public void Tap(string buttonText)
		{
			var button = Visible(Top).OfType<Button>().First(b => b.Text == buttonText);
			Run(((IButtonController)button).SendClicked);
		}

		/// <summary>
		/// The shown web view whose page address ends with page.
		/// </summary>
		public WebPage Web(string page)
		{
			return Visible(Top).OfType<HybridWebView>().Select(v => webPages[v]).Last(w => w.Page != null && w.Page.ToString().EndsWith(page));
		}

		/// <summary>
		/// The page's script calls Native(name, data).
		/// </summary>
		public void PageCalls(string page, string name, string data = "")
		{
			var view = Web(page).View;
			Run(() => view.OnPageCall(name, data));
		}

		/// <summary>
		/// The user taps a file input on the page: Android 5 and later ask the chrome client's
		/// OnShowFileChooser, older releases its openFileChooser where the app exports it to Java.
		/// </summary>
		public void ChooseFile(string page)
		{
			var web = Web(page);
			var control = web.Renderer.Control;
			var callback = new FileInput(web);
			Run(() => {
				if (int.Parse(Android.OS.Build.VERSION.Release.Split('.')[0]) >= 5)
					control.WebChromeClient.OnShowFileChooser(control, callback, null);
				else
				{
					var method = control.WebChromeClient.GetType().GetMethod("openFileChooser");
					if (method?.GetCustomAttribute<Java.Interop.ExportAttribute>() != null)
						method.Invoke(control.WebChromeClient, new object[] { callback, "*/*", "" });
				}
			});
		}

		/// <summary>
		/// Answers what the activity last started for a result.
		/// </summary>
		public void AnswerActivity(Result result, Intent data)
		{
			Run(() => Activity.ActivityResult(result, data));
		}

		public Intent StartedIntent
		{
			get { return Activity.StartedIntent; }
		}

		public void Advance(TimeSpan time)
		{
			var end = Clock + time;
			Timer next;
			while ((next = timers.Where(t => t.Due <= end).OrderBy(t => t.Due).FirstOrDefault()) != null)
			{
				timers.Remove(next);
				Clock = next.Due;
				Run(() => {
					if (next.Callback())
						StartTimer(next.Interval, next.Callback);
				});
			}
			Clock = end;
		}

		public string Screen()
		{
			var screen = new StringBuilder("page: " + Top.GetType().Name + "\n");
			foreach (var element in Visible(Top))
			{
				if (element is HybridWebView)
				{
					var web = webPages[(HybridWebView)element];
					screen.Append("web view: " + web.Page + (web.Loaded ? " (loaded)" : " (loading)") + "\n");
				}
				else if (element is Button && !string.IsNullOrEmpty(((Button)element).Text))
					screen.Append("button: " + ((Button)element).Text + "\n");
				else if (element is PopupLayout && ((PopupLayout)element).Popup != null)
					screen.Append("popup: " + ((PopupLayout)element).Popup.GetType().Name + "\n");
			}
			if (Alert != null)
				screen.Append("alert: " + Alert + "\n");
			if (Browser != null)
				screen.Append("browser: " + Browser + "\n");
			return screen.ToString();
		}

		internal void Post(Action action)
		{
			lock (mainThread)
			{
				mainThread.Enqueue(action);
				Monitor.PulseAll(mainThread);
			}
		}

		internal void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			timers.Add(new Timer { Due = Clock + interval, Interval = interval, Callback = callback });
		}

		// Runs an action on the main thread, then everything it leads to: queued calls, page loads, and
		// async work still under way (for at most 15 seconds).
		void Run(Action action)
		{
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			try
			{
				Post(action);
				var deadline = DateTime.UtcNow.AddSeconds(15);
				while (true)
				{
					Action next = null;
					lock (mainThread)
						if (mainThread.Count > 0)
							next = mainThread.Dequeue();
					if (next != null)
						next();
					else if (!ShowWebViews())
					{
						if (pendingOperations == 0 || DateTime.UtcNow > deadline)
							return;
						lock (mainThread)
							if (mainThread.Count == 0)
								Monitor.Wait(mainThread, 50);
					}
				}
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		// Shows the top page, which lets it show alerts, and gives each web view that came on screen
		// its renderer and loads its page.
		bool ShowWebViews()
		{
			((IVisualElementController)Top).IsPlatformEnabled = true;
			var shown = false;
			foreach (var view in Visible(Top).OfType<HybridWebView>().Where(v => !webPages.ContainsKey(v)).ToList())
			{
				var web = new WebPage { View = view };
				webPages[view] = web;
				view.JavaScriptSent += (sender, script) => web.Scripts.Add(script);
				view.PropertyChanged += (sender, e) => {
					if (e.PropertyName == HybridWebView.UriProperty.PropertyName)
						Load(web);
				};
				var export = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>()).FirstOrDefault(e => e.View.IsInstanceOfType(view));
				if (export != null)
				{
					web.Renderer = (HybridWebViewRenderer)Activator.CreateInstance(export.Renderer);
					web.Renderer.SetElement(view);
				}
				Load(web);
				shown = true;
			}
			return shown;
		}

		// The page loads after the current action: Navigating, then LoadFinished for a local asset that
		// the app ships. A remote page never finishes here, as the device has no network.
		void Load(WebPage web)
		{
			var uri = web.View.Uri;
			web.Page = uri;
			web.Loaded = false;
			if (uri == null)
				return;
			Post(() => {
				if (web.View.Uri != uri)
					return;
				web.View.OnNavigating(uri);
				const string assets = "/android_asset/";
				if (uri.IsFile && uri.AbsolutePath.StartsWith(assets) && File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", uri.AbsolutePath.Substring(assets.Length))))
				{
					web.Loaded = true;
					web.View.OnLoadFinished();
				}
			});
		}

		// The visible elements under an element, in drawing order.
		static IEnumerable<Element> Visible(Element element)
		{
			if (element is VisualElement && !((VisualElement)element).IsVisible)
				yield break;
			yield return element;
			foreach (var child in ((IElementController)element).LogicalChildren.ToList())
				foreach (var descendant in Visible(child))
					yield return descendant;
		}

		class Timer
		{
			public TimeSpan Due;
			public TimeSpan Interval;
			public Func<bool> Callback;
		}

		class FileInput : Java.Lang.Object, IValueCallback
		{
			readonly WebPage web;

			public FileInput(WebPage web)
			{
				this.web = web;
			}

			public void OnReceiveValue(Java.Lang.Object value)
			{
				web.FileChosen = value == null ? "null" : value.ToString();
			}
		}

		// Awaits on the main thread come back to it, and async work still under way is counted.
		class MainThread : SynchronizationContext
		{
			readonly AndroidDevice device;

			public MainThread(AndroidDevice device)
			{
				this.device = device;
			}

			public override void Post(SendOrPostCallback callback, object state)
			{
				device.Post(() => callback(state));
			}

			public override void OperationStarted()
			{
				Interlocked.Increment(ref device.pendingOperations);
			}

			public override void OperationCompleted()
			{
				Interlocked.Decrement(ref device.pendingOperations);
			}
		}
	}

	/// <summary>
	/// A web view on the device: its page, whether that page loaded, the JavaScript it was sent, and
	/// what its file input received.
	/// </summary>
	public class WebPage
	{
		public HybridWebView View;
		public Uri Page;
		public bool Loaded;
		public List<string> Scripts = new List<string>();
		public string FileChosen;
		internal HybridWebViewRenderer Renderer;
	}
}
