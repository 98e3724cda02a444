// Stand-in for the social/billing SDK's (namespace Ixdalor) start-up call: there is no SDK service to set up here.
namespace Ixdalor
{
	public static class Mobage
	{
		public static void initializeMobageWithStandardParameters(string environment, string appId, string appVersion, string consumerKey, string consumerSecret)
		{
		}
	}
}
