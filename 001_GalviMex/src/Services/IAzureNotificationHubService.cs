/*
 * Asynchronous registration of a device id with a notification hub, and unregistration.
 */
using System.Threading.Tasks;


namespace GalviMex.Services
{
	public interface IAzureNotificationHubService
	{
		Task RegisterNativeAsync(string deviceId);
		Task UnregisterNativeAsync();
	}
}
