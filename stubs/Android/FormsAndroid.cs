// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init puts the
// device's platform services under the real Xamarin.Forms package.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static Android.Content.Context Context { get; private set; }

		public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new AndroidPlatformServices();
			DependencyService.Register<ISystemResourcesProvider, AndroidSystemResources>();
			DependencyService.Register<IDeserializer, AndroidDeserializer>();
		}
	}

	public class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type view, Type renderer) : base(view, renderer)
		{
			View = view;
			Renderer = renderer;
		}

		public Type View { get; private set; }

		public Type Renderer { get; private set; }
	}

	class AndroidPlatformServices : IPlatformServices
	{
		static readonly double[] namedSizes = { 14, 10, 12, 16, 20, 14, 14, 24, 16, 12 };

		public bool IsInvokeRequired => false;
		public string RuntimePlatform => AndroidDevice.Current.RuntimePlatform;
		public OSAppTheme RequestedTheme => OSAppTheme.Light;
		public void BeginInvokeOnMainThread(Action action) => AndroidDevice.Current.Post(action);
		public Ticker CreateTicker() => new InstantTicker();
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => namedSizes[(int)size];
		/// <summary>
		/// This stub records the address on the device instead of opening a browser, as Android
		/// would.
		/// </summary>
		public void OpenUriAction(Uri uri) => AndroidDevice.Current.Browser = uri;
		public void StartTimer(TimeSpan interval, Func<bool> callback) => AndroidDevice.Current.StartTimer(interval, callback);
		/// <summary>
		/// This stub throws here and in the next four members, where the Android platform computes
		/// hashes, downloads streams and opens isolated storage.
		/// </summary>
		public string GetHash(string input) => throw new NotSupportedException();
		public string GetMD5Hash(string input) => throw new NotSupportedException();
		public Color GetNamedColor(string name) => throw new NotSupportedException();
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		public void QuitApplication() => throw new NotSupportedException();
		/// <summary>
		/// This stub always gives an empty size, where Android measures the native view.
		/// </summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
	}

	// Animations end at once: the device draws nothing.
	class InstantTicker : Ticker
	{
		public override bool SystemEnabled => false;
		protected override void EnableTimer() { }
		protected override void DisableTimer() { }
	}

	class AndroidSystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	// Application.Properties live on the device, across restarts of the app.
	class AndroidDeserializer : IDeserializer
	{
		public Task<IDictionary<string, object>> DeserializePropertiesAsync()
		{
			return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(AndroidDevice.Current.StoredProperties));
		}

		public Task SerializePropertiesAsync(IDictionary<string, object> properties)
		{
			AndroidDevice.Current.StoredProperties = new Dictionary<string, object>(properties);
			return Task.CompletedTask;
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; private set; }

		public TElement NewElement { get; private set; }
	}
}
