/*
 * Checks the rules the jobs rest on, using deals written with Resume. It covers which picks are
 * refused, how jokers score, and where the next card goes under each ruleset. It also covers how
 * an empty draw pile and the last card end a game, when undo is off, and the Load game and Finish
 * round paths. ScoreAndSettingsTests works on Rules and ScoreKeeper directly; its constructor only
 * resets the data files and starts no session.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;
using CyneRix.CatalystDeluxe;

/// <summary>The rules, branches and error paths that the jobs rest on, played from known deals.</summary>
public class RuleTests : GameSession
{
    [Fact]
    public void OnlyThreeNeighboursAtAnEndThatSumToTenOrHoldAJokerAreRemoved()
    {
        // a sum of 9 stays; the third pick is refused
        Resume("0|0|0|4|0|True 20  0,1,5 2 3 4");
        // Values 1 and 2 and then 6 total 9, so the third click is refused. The round score of 3
        // is the two picks still selected.
        ClickCard(0, 0);
        ClickCard(0, 1);
        ClickCard(0, 2);
        Assert.True(CardAt(5).IsVisible && !CardAt(5).IsSelected());
        Assert.Equal("3", Text("roundScore"));

        // a second pick that is no neighbour of the first is refused
        Resume("0|0|0|4|0|True 20  0,1,5,7 2 3 4");
        ClickCard(0, 0);
        // Position 0 holds slot 0 and position 2 holds slot 5, with position 1 between them.
        ClickCard(0, 2);
        Assert.False(CardAt(5).IsSelected());

        // a middle card of a long stack can't be picked
        Resume("0|0|0|4|0|True 20  0,1,2,3,4,5,6 7 8 9");
        // Slot 3 at position 3 is three cards from either end of the seven.
        ClickCard(0, 3);
        Assert.False(CardAt(3).IsSelected());

        // the last and the first card are neighbours: 7 + 2 + 1
        Resume("0|0|0|4|0|True 20  1,20,21,22,0,6 7 8 9");
        // Positions 5, 0 and 4 hold slots 6, 1 and 0; position 5 is the stack's last card and
        // position 0 its first.
        ClickCard(0, 5);
        ClickCard(0, 0);
        ClickCard(0, 4);
        Assert.False(CardAt(6).IsVisible || CardAt(1).IsVisible || CardAt(0).IsVisible);
    }

    [Fact]
    public void AJokerRemovesAnyThreeForNoRoundScore()
    {
        // The restart below reloads the changed settings and deals again from a 54-card deck.
        File.WriteAllText(SettingsFile, File.ReadAllText(SettingsFile).Replace("UseJokers=False", "UseJokers=True"));
        Session.Stop();
        Session.Start();
        WaitForDeal();
        Assert.Equal(54, Cards().Length);
        // Slot 12 ends the first suit and slot 13 starts the next, so each suit takes 13 slots.
        // The King counts 10 and the Joker sits at slot 52.
        Assert.Equal("Joker", CardAt(52).ToString());
        Assert.Equal("King of Clubs", CardAt(12).ToString());
        Assert.Equal(10, CardAt(12).Value);
        Assert.Equal("Ace of Diamonds", CardAt(13).ToString());

        // Slots 3 and 4, worth 4 and 5, with the Joker at 52 are the top three of stack 0. The
        // Joker makes them removable although they do not sum to ten.
        Resume("0|0|0|4|0|True 20  3,4,52,7 8 9 10");
        ClickCard(0, 0);
        ClickCard(0, 1);
        ClickCard(0, 2);

        Assert.False(CardAt(52).IsVisible);
        Assert.Equal(new[] { "0", "1" }, new[] { "roundScore", "exchangesCount" }.Select(Text));
        // The discard pile started empty, so 3 is exactly the removed cards.
        Assert.Equal("3", Text("discardPileCount"));
    }

    [Fact]
    public void AfterARemovalCatalystDrawsOnTheSameStackAndClassicOnTheNextWithTheRoundScored()
    {
        Resume("0|0|0|4|0|True 20,21  12,0,1,6 2 3 4");
        ClickCard(0, 1);
        ClickCard(0, 2);
        ClickCard(0, 3);
        ClickDeck();
        // Under Catalyst, card 21 is drawn onto stack 0, where the removal happened.
        Assert.Equal(Rules.StackPositions()[0], CardAt(21).Position.X);

        // Changing the ruleset in the file and reloading it replays the same deal under Classic.
        File.WriteAllText(SettingsFile, File.ReadAllText(SettingsFile).Replace("Ruleset=Catalyst", "Ruleset=Classic"));
        Menu(ReloadSettings);
        Resume("0|0|0|4|0|True 20,21  12,0,1,6 2 3 4");
        ClickCard(0, 1);
        ClickCard(0, 2);
        ClickCard(0, 3);
        ClickDeck();
        Assert.Equal(Rules.StackPositions()[1], CardAt(21).Position.X);
        // Under Classic the draw goes to stack 1, and the round's 10 points move into the total,
        // which leaves round score and exchanges at 0.
        Assert.Equal(new[] { "0", "0", "10" }, new[] { "roundScore", "exchangesCount", "totalScore" }.Select(Text));
    }

    [Fact]
    public void AnEmptyDrawPileTakesTheReshuffledDiscardPileAndTheLastCardEndsAGameWithoutMoves()
    {
        // Two spaces leave an empty draw pile before the discard pile 30, 31.
        Resume("0|0|0|4|0|True  30,31 0 1 2 3");
        ClickDeck();
        Assert.Equal(new[] { "1", "0" }, new[] { "drawPileCount", "discardPileCount" }.Select(Text));
        // The reshuffled pile gives two cards and one is drawn. Which one depends on the shuffle,
        // hence the exclusive or.
        Assert.True(CardAt(30).IsVisible ^ CardAt(31).IsVisible);

        // drawing the Seven makes a move on the last stack: the game goes on
        Resume("0|0|0|4|3|True 6  0,1 2 3 4");
        // The header puts the marker on stack 3, and the draw pile holds only slot 6, so this
        // click empties it.
        ClickDeck();
        Assert.Null(aedApplication.RootWidget.FindWidget("DLG"));

        // drawing the Three leaves no card and no move: the game is over
        Resume("0|0|0|4|3|True 15  0,1 2 3 4");
        // Here the game ends on the High Scores dialog, and the deck is hidden.
        ClickDeck();
        Assert.Equal("High Scores", aedApplication.RootWidget.FindWidget("DLG").Caption);
        Assert.False(aedApplication.RootWidget.FindWidget("deck").IsVisible);
    }

    [Fact]
    public void UndoIsOffAfterARemovalAndAfterItsOwnUse()
    {
        Resume("0|0|0|4|0|True 20,21,22  12,0,1,6 2 3 4");
        aedAnimatedImage undo = (aedAnimatedImage)aedApplication.RootWidget.FindWidget("undoButton");
        ClickDeck();
        // Picking slot 2, the first card of stack 1 after the draw, leaves undo available at frame
        // 0. Undo from the menu then turns it off, and the round score reads 0.
        ClickCard(1, 0);
        Assert.Equal(0, undo.CurrentFrame);
        Menu(Undo);
        Assert.Equal(2, undo.CurrentFrame);
        Assert.Equal("0", Text("roundScore"));
        // A click on the button while it is off changes nothing; the draw pile stays at 3, with
        // card 22 back in it.
        Click(undo);
        Assert.Equal("3", Text("drawPileCount"));

        ClickCard(0, 1);
        ClickCard(0, 2);
        ClickCard(0, 3);
        // After removing slots 0, 1 and 6, undo stays off.
        Assert.Equal(2, undo.CurrentFrame);
    }

    [Fact]
    public void LoadGameWithoutASavedGameSaysWhy()
    {
        // A fresh start has neither a saved game nor a played game, which gives a different
        // message from the one after a deck click has counted a game.
        Menu(LoadGame);
        Assert.Equal("No game has been played yet.", DialogMessage());
        Answer(65000);

        ClickDeck();
        Menu(LoadGame);
        Assert.Equal("There is no saved game to resume.", DialogMessage());
        Answer(65000);

        // a game resumed while the deal runs is not dealt into
        Menu(NewGame);
        Answer(65000);
        // Resume runs while the new deal is still going. 300 frames later the draw pile still
        // holds 2, and only the four resumed stack cards show.
        Resume("0|0|0|4|0|True 20,21  0 1 2 3");
        Frames(300);
        Assert.Equal("2", Text("drawPileCount"));
        Assert.Equal(4, Cards().Count(c => c.IsVisible));
    }

    [Fact]
    public void LoadGameNoDiscardsTheSavedGameWithAModalMessage()
    {
        // Written with line breaks directly instead of through Resume, so the start-up deal stays
        // on screen.
        File.WriteAllText(LastGameFile, "0|0|0|4|0|True\n20\n\n0\n1\n2\n3");
        Menu(LoadGame);
        // 65002 is No; the saved game is deleted and a message follows.
        Answer(65002);
        Assert.False(File.Exists(LastGameFile));

        // the message opened from the answer keeps the menu shut
        MoveTo(575, 10);
        // Hovering over the menu opens no menu while that message is up, and it is the only dialog
        // box.
        Assert.Empty(aedApplication.RootWidget.FindWidget("menuBar").Children.OfType<aedMenu>().Where(m => m.IsVisible));
        Assert.Single(aedApplication.RootWidget.Children.OfType<aedDialogBox>());
        Assert.Equal("There is no saved game to resume.", DialogMessage());
        Answer(65000);
        Menu(Statistics);
        // Once the message is closed, the menu works again and opens the statistics.
        Assert.Contains("played", DialogMessage());
    }

    [Fact]
    public void FinishingARoundWithoutRestartLeavesTheTableAndNoHighScoresWhenTheyAreOff()
    {
        File.WriteAllText(SettingsFile, File.ReadAllText(SettingsFile).Replace("HighScores=True", "HighScores=False"));
        Menu(ReloadSettings);
        // Total 40 with round score 0. Finish round leaves the total at 40, shows no dialog and
        // hides the marker, yet the deck still draws from the one-card pile.
        Resume("0|0|40|4|0|True 20  0 1 2 3");

        Menu(FinishRound);

        Assert.Null(aedApplication.RootWidget.FindWidget("DLG"));
        Assert.False(Marker().IsVisible);
        Assert.Equal("40", Text("totalScore"));
        ClickDeck();
        Assert.Equal("1", Text("drawPileCount"));
    }
}

/// <summary>The settings file and the score file, through Rules and ScoreKeeper.</summary>
public class ScoreAndSettingsTests
{
    public ScoreAndSettingsTests()
    {
        // Resets only the files and the loaded Rules; no SDL session runs for these tests.
        GameSession.ResetData();
    }

    [Fact]
    public void SettingsAreSavedAndReadBack()
    {
        string file = Utils.GetAbsoluteFilePath("data|settings.txt");
        Rules.PlayerName = "Zed";
        Rules.Save();
        // The file is edited after Save, so Load must read it back to see 7 stacks while keeping
        // the saved name.
        File.WriteAllText(file, File.ReadAllText(file).Replace("StackCount=4", "StackCount=7"));
        Rules.Load();

        Assert.Equal("Zed", Rules.PlayerName);
        Assert.Equal(7, Rules.StackCount());
        // Stack positions start at 10 and step by 80.
        Assert.Equal(new[] { 10, 90, 170, 250, 330, 410, 490 }, Rules.StackPositions());
        Assert.Equal(PlayingRuleset.Catalyst, Rules.GetRuleset());
        Assert.Equal("1,234", Rules.FormatScore(1234));
    }

    [Fact]
    public void HighScoresKeepTheTenBestInOrderAndGiveTheNewRank()
    {
        ScoreKeeper scores = new ScoreKeeper();
        // An empty table does not take a score of 0.
        Assert.False(scores.IsHighScore(0));

        for (int i = 1; i <= 10; i++)
        {
            scores.AddHighScore("P" + i, i * 10, 4, 0);
        }

        // Scores 10 to 100 fill the ten places. 10 ties the lowest and is not a high score, while
        // 11 beats it.
        Assert.False(scores.IsHighScore(10));
        Assert.True(scores.IsHighScore(11));
        // 85 ranks third after 100 and 90, and the lowest, 10, drops out of the ten.
        Assert.Equal(3, scores.AddHighScore("New|One", 85, 4, 1));

        ScoreKeeper reread = new ScoreKeeper();
        Assert.Equal(new[] { 100, 90, 85, 80, 70, 60, 50, 40, 30, 20 }, reread.GetHighScores().Select(s => s.Score));
        // The name containing '|' and the remaining count, the last argument, come back from the
        // reread score file.
        Assert.Equal("New|One", reread.GetHighScores()[2].Name);
        Assert.Equal(1, reread.GetHighScores()[2].Remaining);
    }

    [Fact]
    public void StatisticsCountPerRulesetAndJokers()
    {
        ScoreKeeper scores = new ScoreKeeper();
        scores.CountGame(true, false);
        scores.CountGame(true, false);
        // This win counts under Classic with jokers and adds no played game there, as the checks
        // on the new ScoreKeeper show.
        scores.RecordWin(PlayingRuleset.Classic, true, false, true);

        ScoreKeeper reread = new ScoreKeeper();
        Assert.Equal(2, reread.GamesPlayed(PlayingRuleset.Catalyst, false));
        Assert.Equal(0, reread.GamesWon(PlayingRuleset.Catalyst, false));
        Assert.Equal(1, reread.GamesWon(PlayingRuleset.Classic, true));
        Assert.Equal(0, reread.GamesPlayed(PlayingRuleset.Classic, true));
    }
}
