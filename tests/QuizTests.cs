using UnityEngine;

public class QuizTests
{
    static int Count(string text) => App.Log.Count(l => l.Contains(text));

    static ActivityInterface Open(string id = "v_farm", int level = 1)
    {
        App.Start(config => config["features"]["minigameTest"]["level"] = level);
        var video = AppController.GetInstance().GetActivity(id);
        AppController.GetInstance().SetLastActivity(video);
        Assert.True(MinigameTestMgr.GetInstance().TryCreate(video));
        Host.Run(1.2f);
        return video;
    }

    /// <summary>Picks the pieces in order until one is right; returns the picks made.</summary>
    static int PickUntilRight()
    {
        int rights = Count("Audio Correct:"), picks = 0;
        for (int i = 0; Count("Audio Correct:") == rights; i++)
        {
            int wrongs = Count("Audio Incorrect:");
            App.Click("Piece" + i);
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
        Assert.Equal(0, Count("Audio Incorrect") + Count("Audio Correct"));
        int picks = 0;
        for (int round = 0; round < 4; round++)
        {
            Host.Run(3.1f);
            Assert.Equal(round + 1, Count("Audio Word: blank"));
            picks += PickUntilRight();
            Host.Run(1.9f);
        }
        Assert.Equal("HAPPY", App.Find("Character").GetComponent<FTRuntime.SwfClipController>().clip.sequence);
        Host.Run(3.5f);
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
        App.Start();
        Assert.False(MinigameTestMgr.GetInstance().TryCreate(AppController.GetInstance().GetActivity("v_hello")));
        App.Start(config => config["features"]["minigameTest"]["enabled"] = false);
        Assert.False(MinigameTestMgr.GetInstance().TryCreate(AppController.GetInstance().GetActivity("v_farm")));
        Assert.Null(GameObject.Find("PuzzleTest"));
    }
}
