using SharpUnit;

public class DummyTestCase : TestCase
{
    /// <summary>
    /// A fresh instance is built for every test in SetUp and dropped in TearDown, so tests never
    /// share state.
    /// </summary>
    private Dummy m_dummy;
	
	// Define constructor.
	public DummyTestCase() 
		{
		}
	
	
	public override void SetUp()
	{
	    m_dummy = new Dummy();
	}
	
	public override void TearDown()
	{
	    m_dummy = null;
	}
	
	/// <summary>
	///   Tests to ensure the m_dummy object has been allocated.
	/// </summary>
	[UnitTest]
	public void TestDummyPass()
	{
	    Assert.NotNull( m_dummy );
	}
	
	/// <summary>
	///   Tests to ensure the assertNull assertion will fail with
	///   objects that aren't null.
	/// </summary>
	[UnitTest]
	public void TestDummyFail()
	{
	    // Expected to fail, since SetUp always assigns m_dummy before this runs.
	    Assert.Null( m_dummy );
	}
	
	/// <summary>
	///   Tests the behavior of AssertTrue by supplying with a boolean
	///   expression that is guaranteed to return true, in which case the
	///   test passes.
	/// </summary>
	[UnitTest]
	public void TestDummyTrue()
	{
	    Assert.True( true, "True test" );
	}
	
	/// <summary>
	///   Tests the behavior of AssertFalse by supplying it with a
	///   boolean expression that is guaranteed to return true, in
	///   which case the test fails.
	/// </summary>
	[UnitTest]
	public void TestDummyFalse()
	{
	    // Expected to fail: the condition is always true.
	    Assert.False( true, "False test" );
	}
}
