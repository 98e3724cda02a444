// Stand-in for the social/billing SDK's (namespace Ixdalor) result status of its API calls.
namespace Ixdalor
{
	public enum SimpleAPIStatus
	{
		Success,
		Error
	}
}
