/*
 * Drives the quiz through the app harness and checks the audio, analytics and scene objects it
 * logs. Each test opens the quiz with Open, which starts the app at a level, shortens the home
 * video, skips the tutorial and runs time past the video's end. Count and PickUntilRight read the
 * shared log to measure what each click produced, and Host.Run advances simulated time between
 * steps.
 */
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Video;

public class QuizTests
{
    /// <summary>
    /// Matches substrings, so a prefix such as "Audio Incorrect" counts every line that starts with
    /// it.
    /// </summary>
    static int Count(string text) => App.Log.Count(l => l.Contains(text));

    /// <summary>Plays the home's video to its end, which offers the quiz.</summary>
    static void Open(int level = 1, Action<JsonNode> config = null)
    {
        // A host length of 1 lets the 2.1 seconds of run below reach the video's end; config runs
        // last so it can override the level or other settings.
        App.Start(c => { c["features"]["minigameTest"]["level"] = level; VideoPlayer.hostLength = 1; config?.Invoke(c); });
        App.Click("TutorialSkip");
        Host.Run(2.1f);
    }

    /// <summary>Picks the pieces in order until one is right; returns the picks made.</summary>
    static int PickUntilRight()
    {
        int rights = Count("Audio Correct:"), picks = 0;
        // Clicks Piece0, Piece1 and so on until the correct-audio count rises.
        for (int i = 0; Count("Audio Correct:") == rights; i++)
        {
            int wrongs = Count("Audio Incorrect:");
            App.Click("Piece" + i);
            // Adds one for each click that produced feedback audio, so a click the quiz ignores
            // adds nothing.
            picks += Count("Audio Incorrect:") - wrongs + Count("Audio Correct:") - rights;
        }
        return picks;
    }

    [Fact]
    public void FourRoundsOfInstructionsAndPicksThenTheQuizFinishesAndReports()
    {
        Open();
        Assert.True(App.Logged("Analytics minigame_test_enter {activity=v_farm, type=video, category=Songs, topic=animals, partner=Program}"));
        Assert.All(Enumerable.Range(0, 4), i => Assert.NotNull(App.Find("Piece" + i).GetComponent<UnityEngine.UI.Image>().sprite));
        Assert.True(App.Logged("Audio Intro: MinigameTest/Intro/Intro"));
        Assert.Equal(1, Count("Audio Instruction: MinigameTest/Easy/1"));
        App.Click("Piece0");
        // A pick made while the instruction is still playing gives no feedback.
        Assert.Equal(0, Count("Audio Incorrect") + Count("Audio Correct"));
        int picks = 0;
        for (int round = 0; round < 4; round++)
        {
            Host.Run(3.1f);
            Assert.Equal(round + 1, Count("Audio Instruction: blank"));
            picks += PickUntilRight();
            Host.Run(1.9f);
        }
        Assert.Equal("HAPPY", App.Find("Character").GetComponent<FTRuntime.SwfClipController>().clip.sequence);
        Host.Run(3.5f);
        // The score is rounds over picks; for example, 4 rounds in 5 picks logs 0.8.
        Assert.True(App.Logged($"successes_vs_attempts.overall={4f / picks}, objectives="));
        Assert.True(picks > 4);
        Assert.Null(GameObject.Find("PuzzleTest"));
    }

    [Fact]
    public void IdleForThreeSecondsReplaysTheInstruction()
    {
        Open();
        Host.Run(3.1f);
        Assert.Equal(1, Count("Audio Instruction: MinigameTest/Easy/1"));
        Host.Run(3.1f);
        Assert.Equal(2, Count("Audio Instruction: MinigameTest/Easy/1"));
    }

    [Fact]
    public void ARightPickCancelsThePendingWrongAnswerTimer()
    {
        Open();
        Host.Run(3.1f);
        Assert.True(PickUntilRight() > 1);
        Host.Run(4.5f);
        // Two plays means the wrong pick's timer added no replay after the right pick.
        Assert.Equal(2, Count("Audio Instruction: MinigameTest/Easy/1"));
    }

    [Fact]
    public void TheLevelChoosesTheInstructionAndOutsideOneToSixIsEasy()
    {
        Open(level: 3);
        Assert.True(App.Logged("Audio Instruction: MinigameTest/Medium/1"));
        Open(level: 5);
        Host.Run(3f);
        Assert.True(App.Logged("Audio Instruction: MinigameTest/Hard/2"));
        Open(level: 9);
        Assert.True(App.Logged("Audio Instruction: MinigameTest/Easy/1"));
    }

    [Fact]
    public void TheQuizIsRefusedWithFewerThanFourWordsOrWhenTurnedOff()
    {
        // Launches activity v_hello, which the test expects to have fewer than four words.
        Open(config: c => Application.absoluteURL = "app://launch_activity?activity_id=v_hello");
        Assert.Null(GameObject.Find("PuzzleTest"));
        Open(config: c => c["features"]["minigameTest"]["enabled"] = false);
        Assert.Null(GameObject.Find("PuzzleTest"));
    }
}
