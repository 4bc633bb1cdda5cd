/*
 * Plays each job end to end through GameSession, starting either from the deal made at start-up or
 * from a known deal written with Resume. The tests drive menus, the deck and cards with simulated
 * clicks, then check scoreboard captions, widget state, screen pixels and the files the game
 * writes. In the Resume strings each space becomes a line break, giving a header line split by
 * '|', then the draw pile, the discard pile and one line per stack, with cards given by slot
 * index. The header's first three fields are round score, exchanges and total score, and its fifth
 * is the marked stack.
 */
using System.IO;
using System.Linq;
using Tao.Sdl;
using Xunit;
using CyneRix.SDLWinMgr.aedGUI;

/// <summary>One test a job (G1-G12), each played from the game's start.</summary>
public class GameTests : GameSession
{
    [Fact]
    public void G01_StartShowsTableScoreboardsDeckUndoButtonMarkerAndMenu()
    {
        Assert.Equal("32,112,48", Pixel(300, 500));
        // 43 is 52 cards less two for each of the four stacks and one more, the same figure
        // WaitForDeal computes.
        Assert.Equal(new[] { "0", "0", "0", "43", "0" }, new[] { "roundScore", "exchangesCount", "totalScore", "drawPileCount", "discardPileCount" }.Select(Text));
        Assert.True(aedApplication.RootWidget.FindWidget("deck").IsVisible);
        // Frame 2 is the undo button with nothing to undo; G05 shows frame 0 once a card has been
        // drawn.
        Assert.Equal(2, ((aedAnimatedImage)aedApplication.RootWidget.FindWidget("undoButton")).CurrentFrame);
        // The marker's x is 10 + 35 - 12 = 33, stack 0's position plus the offset every marker
        // check in these tests uses.
        Assert.Equal(10 + 35 - 12, Marker().GetScreenPosition().X);
        Assert.Equal("240,208,0", Pixel(10 + 35, 15));

        aedMenuBar menu = (aedMenuBar)aedApplication.RootWidget.FindWidget("menuBar");
        foreach (string item in new[] { "NewGame", "Undo", "FinishRound", "LoadGame", "SaveAndQuit", "Statistics", "ReloadSettings", "Quit" })
        {
            Assert.NotNull(menu.FindMenuItem("menu" + item));
        }
    }

    [Fact]
    public void G02_NewGameShufflesAndDealsTheStacksWithTheMarkerOverTheCurrentStack()
    {
        // Sorted slot indices of the cards shown after the start-up deal, so that only which cards
        // were dealt is compared, not their order.
        int[] first = Cards().Where(c => c.IsVisible).Select(c => c.SlotIndex).OrderBy(i => i).ToArray();

        Menu(NewGame);
        Answer(65000);
        WaitForDeal();

        Card[] dealt = Cards().Where(c => c.IsVisible).ToArray();
        // Nine cards are two on each of four stacks plus the extra one; that card lands on stack 0
        // at x 10, which gives it three.
        Assert.Equal(9, dealt.Length);
        Assert.Equal(3, dealt.Count(c => c.Position.X == 10));
        Assert.NotEqual(first, dealt.Select(c => c.SlotIndex).OrderBy(i => i).ToArray());
        Assert.Equal(10 + 35 - 12, Marker().GetScreenPosition().X);
    }

    [Fact]
    public void G03_ClickOnTheDeckPutsTheNextCardOnTheNextStack()
    {
        // Draw pile 20, 21, 22, an empty discard pile and one card on each stack, with the marker
        // on stack 0.
        Resume("0|0|0|4|0|True 20,21,22  0 1 2 3");

        ClickDeck();

        // The last entry of the draw pile line, 22, is drawn first. It goes to stack 1 at its
        // second position, y = 40 + 30, and the marker follows it.
        Assert.True(CardAt(22).IsVisible);
        Assert.Equal(Rules.StackPositions()[1], CardAt(22).Position.X);
        Assert.Equal(40 + 30, CardAt(22).Position.Y);
        Assert.Equal("2", Text("drawPileCount"));
        Assert.Equal(Rules.StackPositions()[1] + 35 - 12, Marker().GetScreenPosition().X);

        Tableau tableau = new Tableau();
        int calls = 0;
        // Two handlers on a new Tableau both run on one deck click, so adding a handler combines
        // it with the others rather than replacing them.
        tableau.AddDeckClickHandler(delegate { calls++; });
        tableau.AddDeckClickHandler(delegate { calls++; });
        ClickDeck();
        Assert.Equal(2, calls);
    }

    [Fact]
    public void G04_ThreeNeighboursSummingToTenAreSelectedAndGoToTheDiscardPile()
    {
        // Stack 0 holds slots 12, 0, 1 and 6. Positions 1 to 3 are slots 0, 1 and 6, with values 1
        // + 2 + 7 = 10, while slot 12 at position 0 stays.
        Resume("0|0|0|4|0|True 20 30 12,0,1,6 2 3 4");

        ClickCard(0, 1);
        Assert.True(CardAt(0).IsSelected());
        // (45, 80) lies on that card, 10 + 35 across and 40 + 30 + 10 down. It reads 155,155,155
        // while selected and 255,255,255 after the second click deselects it.
        Assert.Equal("155,155,155", Pixel(45, 40 + 30 + 10));
        ClickCard(0, 1);
        Assert.False(CardAt(0).IsSelected());
        Assert.Equal("255,255,255", Pixel(45, 40 + 30 + 10));

        ClickCard(0, 1);
        ClickCard(0, 2);
        ClickCard(0, 3);

        Assert.False(CardAt(0).IsVisible || CardAt(1).IsVisible || CardAt(6).IsVisible);
        Assert.True(CardAt(12).IsVisible);
        // Round score 10 from the removed values, one exchange, and a discard pile of 1 + 3 = 4.
        Assert.Equal(new[] { "10", "1", "0", "4" }, new[] { "roundScore", "exchangesCount", "totalScore", "discardPileCount" }.Select(Text));
    }

    [Fact]
    public void G05_UndoButtonPutsTheLastDrawnCardBack()
    {
        Resume("0|0|0|4|0|True 20,21  0 1 2 3");
        aedAnimatedImage undo = (aedAnimatedImage)aedApplication.RootWidget.FindWidget("undoButton");

        ClickDeck();
        // Frame 0 marks undo as available after drawing card 21. The undo click returns that card,
        // restores the count of 2 and moves the marker back to stack 0.
        Assert.Equal(0, undo.CurrentFrame);
        Click(undo);

        Assert.False(CardAt(21).IsVisible);
        Assert.Equal("2", Text("drawPileCount"));
        Assert.Equal(2, undo.CurrentFrame);
        Assert.Equal(10 + 35 - 12, Marker().GetScreenPosition().X);
    }

    [Fact]
    public void G06_NewGameWhilePlayingAsksTheNameShowsTheHighScoresAndDealsTheNextGame()
    {
        // The header puts 50 points in the total score, so New game ends this game with a high
        // score and first asks for a name.
        Resume("0|0|50|4|0|True 20  0 1 2 3");

        Menu(NewGame);
        Assert.Equal("Game over", aedApplication.RootWidget.FindWidget("DLG").Caption);
        Type("Ann");
        Answer(65000);

        // The high score list shows Ann first with 50, and the name is also written to the
        // settings file.
        Assert.StartsWith("1. Ann  50  <", DialogMessage());
        Assert.Contains("PlayerName=Ann", File.ReadAllText(SettingsFile));
        Answer(65000);
        WaitForDeal();
        Assert.Equal("0", Text("totalScore"));
    }

    [Fact]
    public void G07_ClearingAllStacksWinsTheGame()
    {
        // Stack 0 holds slots 0, 1 and 6, and the trailing spaces leave stacks 1 to 3 as empty
        // lines. One removal therefore clears the table, and the round's 10 points reach the
        // total.
        Resume("0|0|0|4|0|True 20  0,1,6   ");

        ClickCard(0, 0);
        ClickCard(0, 1);
        ClickCard(0, 2);

        Assert.Equal("You won!", aedApplication.RootWidget.FindWidget("DLG").Caption);
        Assert.Equal("10", Text("totalScore"));
        Assert.Contains("stat|Catalyst|False|0|1", File.ReadAllText(Rules.ScoreFile));
    }

    [Fact]
    public void G08_SaveAndQuitWritesTheLastGameAndEndsTheProgram()
    {
        Resume("0|0|0|4|0|True 20,21  0 1 2 3");
        ClickDeck();

        Menu(SaveAndQuit);

        // RunFrame returning false means the loop has ended. The file then holds the header with
        // the marker on stack 1, draw pile 20, an empty discard pile, and card 21 added to stack
        // 1.
        Assert.False(Session.RunFrame());
        Assert.Equal(new[] { "0|0|0|4|1|True", "20", "", "0", "1,21", "2", "3" }, File.ReadAllLines(LastGameFile));
    }

    [Fact]
    public void G09_LoadGameYesResumesTheSavedGameExactly()
    {
        Resume("5|1|20|4|2|False 20,21,22 30,31 0 1 2,3 4");
        Menu(SaveAndQuit);
        // Save and quit writes the resumed game back to the file, and a restart with a fresh deal
        // comes before loading it.
        Session.Stop();
        Session.Start();
        WaitForDeal();

        Menu(LoadGame);
        Assert.Equal("Resume the saved game?", DialogMessage());
        Answer(65001);

        // Draw pile 3 and discard pile 2 are the lengths of the saved lists, and the file is
        // deleted once resumed.
        Assert.Equal(new[] { "5", "1", "20", "3", "2" }, new[] { "roundScore", "exchangesCount", "totalScore", "drawPileCount", "discardPileCount" }.Select(Text));
        Assert.Equal(Rules.StackPositions()[2] + 35 - 12, Marker().GetScreenPosition().X);
        Assert.False(File.Exists(LastGameFile));
        ClickDeck();
        // Only stack 2 holds two cards, so a third-position y of 40 + 60 means the draw went onto
        // the marked stack 2.
        Assert.Equal(40 + 60, CardAt(22).Position.Y);
    }

    [Fact]
    public void G10_StatisticsCountGamesPlayedAndWonPerRulesetAndJokers()
    {
        // A single deck click makes the start-up game count as played under the shipped settings,
        // Catalyst without jokers.
        ClickDeck();

        Menu(Statistics);

        Assert.Contains("Catalyst, jokers False:\n  1 played, 0 won", DialogMessage());
        Assert.Contains("Classic, jokers False:\n  0 played, 0 won", DialogMessage());
    }

    [Fact]
    public void G11_ReloadedSettingsTakeEffectInTheNextGame()
    {
        // Five stacks deal 5 × 2 + 1 = 11 cards and leave 52 - 11 = 41. No dialog is answered
        // after New game here, unlike in G02.
        File.WriteAllText(SettingsFile, File.ReadAllText(SettingsFile).Replace("StackCount=4", "StackCount=5").Replace("HighScores=True", "HighScores=False"));

        Menu(ReloadSettings);
        Menu(NewGame);
        WaitForDeal();

        Assert.Equal(11, Cards().Count(c => c.IsVisible));
        Assert.Equal("41", Text("drawPileCount"));
    }

    [Fact]
    public void G12_SelectingACardPlaysItsSound()
    {
        // Waits up to 200 frames for any sound already playing to stop; Mix_Playing(-1) counts
        // every playing channel.
        for (int i = 0; i < 200 && SdlMixer.Mix_Playing(-1) > 0; i++) { Frames(1); }
        Assert.Equal(0, SdlMixer.Mix_Playing(-1));

        ClickCard(0, 0);

        Assert.True(SdlMixer.Mix_Playing(-1) > 0);
    }
}
