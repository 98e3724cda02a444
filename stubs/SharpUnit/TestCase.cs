// Stand-in for SharpUnit: the base of a test case, whose SetUp and TearDown run around each of its tests.
namespace SharpUnit
{
	public class TestCase
	{
		public virtual void SetUp()
		{
		}

		public virtual void TearDown()
		{
		}
	}
}
