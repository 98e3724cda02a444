/*
 * Defines a SharpUnit test case that gives every test a new PuzzleTestObject in SetUp and drops it
 * in TearDown. Its test generates a random board and asserts that it contains at least one move
 * piece.
 */
using UnityEngine;
using SharpUnit;

public class PuzzleManagerX
{
    public class PuzzleTest
    {
        public PuzzleTest()
        {
        }

        void TestPuzzleCreation()
        {
        }
    }
}

public class PuzzleTestCase : TestCase
{
    private PuzzleTestObject testObj;

    // Define constructor.
    public PuzzleTestCase()
    {
    }


    public override void SetUp()
    {
        testObj = new PuzzleTestObject();
    }

    public override void TearDown()
    {
        testObj = null;
    }

    [UnitTest]
    public void TestPuzzleCreation()
    {
        // Passing false fills the board with random types rather than the fixed test layout.
        testObj.GeneratePuzzle(false);
        Assert.True(testObj.MovesExist(), "Puzzle has no moves!");
    }

}
