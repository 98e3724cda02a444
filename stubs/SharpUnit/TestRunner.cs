// Stand-in for SharpUnit's runner: runs each [UnitTest] method of a test case between SetUp and TearDown, and prints
// each test's pass or failure.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SharpUnit
{
	public static class TestRunner
	{
		/// <summary>
		/// Returns the names ("Case.Method") of the tests that failed.
		/// </summary>
		public static List<string> Run(TestCase testCase)
		{
			List<string> failed = new List<string>();
			foreach (MethodInfo method in testCase.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				if (!method.IsDefined(typeof(UnitTest), true))
				{
					continue;
				}
				string name = testCase.GetType().Name + "." + method.Name;
				testCase.SetUp();
				try
				{
					method.Invoke(testCase, null);
					Console.WriteLine("PASS " + name);
				}
				catch (TargetInvocationException e)
				{
					failed.Add(name);
					Console.WriteLine("FAIL " + name + ": " + e.InnerException.Message);
				}
				finally
				{
					testCase.TearDown();
				}
			}
			return failed;
		}
	}
}
