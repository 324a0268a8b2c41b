using System.Net;
using System.Net.Sockets;
using AndroidHost;

namespace GalviMex.Tests
{
	static class TestDevice
	{
		// A new device, with the app launched from Android's launcher.
		public static AndroidDevice Launch(string platform = "Android")
		{
			var device = new AndroidDevice { RuntimePlatform = platform };
			device.Launch(typeof(GalviMex.Droid.MainActivity).Assembly);
			return device;
		}

		// The products page, reached as a guest from the first-visit welcome screen.
		public static AndroidDevice LaunchProducts(string platform = "Android")
		{
			var device = Launch(platform);
			device.Tap("SKIP");
			device.PageCalls("AlreadyAMember.html", "BrowseAsGuest");
			return device;
		}

		// A host on this machine that answers on port 80, where the app checks reachability.
		public static TcpListener Listen()
		{
			var listener = new TcpListener(IPAddress.Loopback, 80);
			listener.Start();
			return listener;
		}
	}
}
