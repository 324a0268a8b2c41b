/*
 * Contract with one method that returns a base URL string.
 */
using Xamarin.Forms;

namespace GalviMex
{
	public interface IBaseUrl { 
		string Get(); 
	}
}
