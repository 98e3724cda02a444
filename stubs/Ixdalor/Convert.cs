// Stand-in for the social/billing SDK's (namespace Ixdalor) native-to-C# value conversions used by its marshal structs.
using System;
using System.Runtime.InteropServices;

namespace Ixdalor
{
	public static class Convert
	{
		public static string toCS_String(IntPtr cString)
		{
			return cString == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(cString);
		}

		public static int toCS_Integer(int value)
		{
			return value;
		}

		public static double toCS_Double(double value)
		{
			return value;
		}

		public static bool toCS_Bool(bool value)
		{
			return value;
		}
	}
}
