/*
 * Runs the console program's Main with a script fed in as standard input and reads back every
 * printed line, checking the README's example and a script that mixes commands, swipes and waits.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The console host's start: a script of commands in, what the game shows out.
/// </summary>
public class HostTests : GameTest
{
    string[] Play(string script)
    {
        // The real console streams are kept here and put back in finally, so a run that throws
        // still leaves later tests printing to the real console.
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out, output = new StringWriter();
        Console.SetIn(new StringReader(script));
        Console.SetOut(output);
        try { Program.Main(new[] { DataPath }); }
        finally { Console.SetIn(stdin); Console.SetOut(stdout); }
        // Blank lines are dropped, so every entry is a printed line and Single, Last and ElementAt
        // count only those.
        return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void TheReadmeExampleFinishesLevel1WithTheFoxsHappySoundThenReturnsToTheMenu()
    {
        string readme = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../README.md"));
        // The lazy match takes the README's first fenced block whose opening fence ends its line.
        // Singleline lets the dot cross newlines, so the whole block becomes the script.
        var output = Play(Regex.Match(readme, "```\n(.*?)```", RegexOptions.Singleline).Groups[1].Value);
        Assert.Contains("analytics levelCompleted level=LEVEL_1", output.Single(l => l.StartsWith("analytics levelCompleted")));
        Assert.Contains("  fox at (-8, 31), gold 4, time 16.4, 100%", output);
        Assert.EndsWith(", playing", output.Single(l => l.StartsWith("happy at")));
        Assert.StartsWith("scene MainMenu", output.Last(l => l.StartsWith("scene ")));
    }

    [Fact]
    public void CommandsPassTheirNumberAndSwipeAndWhatPlayGamesAndTheAdsShowIsPrinted()
    {
        var output = Play(string.Join("\n", "run 3", "call MainMenu.ShowUnlockVideo 2", "run 2", "call MainMenu.ShowAchievements",
            "call MainMenu.LoadLevel 2", "wait 3", "show Spinner", "swipe -300", "show Spinner", "run 30", "show Spinner", "run 300"));
        Assert.Contains("play games achievements", output);
        Assert.Contains("analytics levelStarted level=LEVEL_2", output);
        // The spinner turns with the finger and goes on turning once it lifts.
        var spinner = output.Where(l => l.StartsWith("Spinner at")).ToList();
        // One line per show command: before the swipe, right after it, and after run 30. All three
        // differ.
        Assert.Equal(3, spinner.Distinct().Count());
        // SkipWhile keeps the first playerDied line as element 0, so the line just after it must
        // be the interstitial.
        Assert.Equal("interstitial shown", output.SkipWhile(l => !l.StartsWith("analytics playerDied")).ElementAt(1));
    }
}
