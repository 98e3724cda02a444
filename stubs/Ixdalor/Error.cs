// Stand-in for the social/billing SDK's (namespace Ixdalor) error passed to API callbacks.
namespace Ixdalor
{
	public class Error
	{
		public int code;
		public string description;

		public Error(int code, string description)
		{
			this.code = code;
			this.description = description;
		}
	}
}
