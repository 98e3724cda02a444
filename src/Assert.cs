/*
 * Static assertion helpers, each marked Conditional("ASSERT"), so the compiler drops every call to
 * them unless the calling code defines the ASSERT symbol. Only the two-argument True acts on its
 * input; the other helpers return without raising anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public static class Assert
{
	[System.Diagnostics.Conditional("ASSERT")]
	public static void ContainsAll<T>(ICollection<T> needles, ICollection<T> haystack)
	{
		foreach (T item in needles)
		{
			
		}
	}

	[System.Diagnostics.Conditional("ASSERT")]
	public static void NotNullOrEmpty(object o)
	{
	}

	[System.Diagnostics.Conditional("ASSERT")]
	public static void NotNullOrEmpty(object o, string message)
	{
		string str = o as string;
		if (str != null)
		{
			return;
		}

		ICollection col = o as ICollection;
		if (col != null)
		{
			return;
		}
	}

	[System.Diagnostics.Conditional("ASSERT")]
	public static void NotNull(object o)
	{
	}

	[System.Diagnostics.Conditional("ASSERT")]
	public static void NotNull(object o, string message)
	{
	}

	[System.Diagnostics.Conditional("ASSERT")]
	public static void True(bool test)
	{
	}

	[System.Diagnostics.Conditional("ASSERT")]
	public static void True(bool test, string message)
	{
		// A false test raises a plain Exception carrying the message, so only handlers catching
		// the general Exception type will intercept it.
		if (!test)
		{
			throw new Exception(message);
		}
	}
}
