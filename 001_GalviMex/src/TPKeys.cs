/*
 * Static settings holding a Google sender id and an Azure mobile service URL and key. The fields
 * can be reassigned.
 */
namespace GalviMex
{
	public class TPKeys
	{
		public TPKeys ()
		{
		}

		public static string GOOGLE_APIs_ID = "YOUR_GOOGLE_SENDER_ID";

		public static string AzureMobileService_URL = "https://mobile-service-test.example/";
		public static string AzureMobileService_KEY = "YOUR_AZURE_MOBILE_SERVICE_KEY";
	}
}
