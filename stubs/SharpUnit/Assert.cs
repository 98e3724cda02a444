// Stand-in for SharpUnit: the assertions a test calls; a failed one throws TestException.
using System;

namespace SharpUnit
{
	public class TestException : Exception
	{
		public TestException(string message) : base(message)
		{
		}
	}

	public static class Assert
	{
		public static void NotNull(object o)
		{
			if (o == null)
			{
				throw new TestException("expected not null");
			}
		}

		public static void Null(object o)
		{
			if (o != null)
			{
				throw new TestException("expected null, got " + o);
			}
		}

		public static void True(bool test, string message)
		{
			if (!test)
			{
				throw new TestException(message);
			}
		}

		public static void False(bool test, string message)
		{
			if (test)
			{
				throw new TestException(message);
			}
		}
	}
}
