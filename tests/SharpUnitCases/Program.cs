using System;
using System.Collections.Generic;
using System.Linq;
using SharpUnit;

// Runs the game's SharpUnit test cases. DummyTestCase's TestDummyFail and TestDummyFalse are written to fail; the run
// succeeds when exactly those fail.
public static class Program
{
	private static readonly string[] expectedFailures = { "DummyTestCase.TestDummyFail", "DummyTestCase.TestDummyFalse" };

	public static int Main()
	{
		List<string> failed = new List<string>();
		failed.AddRange(TestRunner.Run(new DummyTestCase()));
		failed.AddRange(TestRunner.Run(new PuzzleTestCase()));

		Console.WriteLine("Expected to fail (written to fail): " + string.Join(", ", expectedFailures));
		bool asExpected = failed.OrderBy(n => n).SequenceEqual(expectedFailures.OrderBy(n => n));
		Console.WriteLine(asExpected ? "SharpUnit cases: exactly the expected tests failed" : "SharpUnit cases: unexpected results, failed: " + string.Join(", ", failed));
		return asExpected ? 0 : 1;
	}
}
