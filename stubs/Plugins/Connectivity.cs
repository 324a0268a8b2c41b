// Stand-in for Xam.Plugin.Connectivity (Plugin.Connectivity): the connection state is read from this
// machine's network interfaces, and a host is reachable when a TCP connect to it succeeds in time.
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Plugin.Connectivity
{
	public class CrossConnectivity
	{
		static CrossConnectivity current;

		public static CrossConnectivity Current
		{
			get { return current ?? (current = new CrossConnectivity()); }
		}

		public static void Dispose()
		{
			current = null;
		}

		public bool IsConnected
		{
			get { return NetworkInterface.GetIsNetworkAvailable(); }
		}

		public async Task<bool> IsRemoteReachable(string host, int port, int msTimeout)
		{
			using (var client = new TcpClient())
			{
				var connect = client.ConnectAsync(host, port);
				await Task.WhenAny(connect, Task.Delay(msTimeout));
				return connect.Status == TaskStatus.RanToCompletion;
			}
		}
	}
}
