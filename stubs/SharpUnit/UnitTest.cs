// Stand-in for SharpUnit: the attribute that marks a test method of a TestCase.
using System;

namespace SharpUnit
{
	[AttributeUsage(AttributeTargets.Method)]
	public class UnitTest : Attribute
	{
	}
}
