/*
 * Strings passed as SendRequest's method argument: Auth skips the token header, Get sends a GET,
 * and the others send a POST.
 */
namespace LormeDor.Plugins.Front.Ixvania
{
	class IxvaniaConstans
	{
		public const string PostRequest = "Post";

		public const string GetRequest = "Get";

		public const string RefreshRequest = "Refresh";

		public const string AuthRequest = "Auth";
	}
}
