// Stand-in for the social/billing SDK's (namespace Ixdalor) start-up call: it only records that the SDK was set up.
namespace Ixdalor
{
	public static class Mobage
	{
		public static bool initialized;

		public static void initializeMobageWithStandardParameters(string environment, string appId, string appVersion, string consumerKey, string consumerSecret)
		{
			initialized = true;
		}
	}
}
