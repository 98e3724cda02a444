// Stand-in for the social/billing SDK's (namespace Ixdalor) native plugin loader: there is no native side here.
namespace Ixdalor
{
	public static class NDKPlugin
	{
		public static void EnsureInstantiated()
		{
		}
	}
}
