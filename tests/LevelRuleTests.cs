using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the level's jobs rest on: the speed modifier's jump lengths and slowdown, and turns
/// held back on ice and rotate cells.
/// </summary>
public class LevelRuleTests : LevelTest
{
    [Fact]
    public void TheSpeedModifierSetsTheJumpLengthRoundedAwayFromZeroAndSlowing()
    {
        Load(1);
        // Modifier on the jump cell -> length: nonzero modifiers count one more, quartered; halves round away from zero.
        foreach (var (modifier, length) in new[] { (0f, 3), (1f, 4), (4f, 4), (9f, 6), (-3f, 2) })
        {
            RunTo(Point<JumpCell>());
            fox.speedModifier = modifier;
            Run(fox.IsJumping);
            Assert.Equal(length, fox.jumpLength);
            Manager.RestartLevel();
        }
        // The slow cell takes less the nearer the modifier is to the top speed; one is given back on the cell.
        foreach (var (modifier, after) in new[] { (0f, -3f), (3f, 1f) })
        {
            RunTo(Corner(4));
            fox.speedModifier = modifier;
            RunTo(Point<SlowCell>());
            Assert.Equal(after, fox.speedModifier);
            Manager.RestartLevel();
        }
    }

    [Fact]
    public void TurnsWaitWhileTheFoxIsOnIceOrARotateCell()
    {
        Load(1);
        RunTo(Point<SlipperyCell>());
        var heading = fox.movingDirectionVector;
        Input.Press(KeyCode.LeftArrow);
        Frames();
        Assert.Single(Queued);
        Next();
        Assert.Single(Queued);
        Assert.Equal(heading, fox.movingDirectionVector);
        Next();
        Assert.Empty(Queued);
        Assert.Equal(Point<SwampCell>(), Next());

        RunTo(Point<RotateCell>());
        Frames();
        Input.Press(KeyCode.LeftArrow);
        Frames();
        Assert.Single(Queued);
        Next();
        Assert.Empty(Queued);
        Assert.Equal(Point<SlowCell>(), Next());
    }
}
