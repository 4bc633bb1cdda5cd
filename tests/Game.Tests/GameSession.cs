using System;
using System.IO;
using System.Linq;
using Tao.Sdl;
using Xunit;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through Session's own start-up (dummy video and audio) and plays it as a person does:
/// clicks on menu items, the deck, cards and dialog buttons, sent as SDL events to the game's loop.
/// </summary>
public abstract class GameSession : IDisposable
{
    protected GameSession()
    {
        // These must be set before Session.Start so SDL opens neither a real window nor a sound
        // device.
        Environment.SetEnvironmentVariable("SDL_VIDEODRIVER", "dummy");
        Environment.SetEnvironmentVariable("SDL_AUDIODRIVER", "dummy");
        ResetData();

        Session.Start();
        WaitForDeal();
    }

    public void Dispose()
    {
        Session.Stop();
    }

    /// <summary>The shipped settings, no saved game and no score file.</summary>
    public static void ResetData()
    {
        // The data paths are relative, so they must resolve from the test output folder.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        File.Copy("settings.original.txt", SettingsFile, true);
        File.Delete(LastGameFile);
        Rules.Load();
        File.Delete(Rules.ScoreFile);
    }

    protected static string SettingsFile { get { return Utils.GetAbsoluteFilePath("data|settings.txt"); } }
    protected static string LastGameFile { get { return Utils.GetAbsoluteFilePath("data|lastgame.txt"); } }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) { Session.RunFrame(); }
    }

    /// <summary>Runs the loop until the deal timer has dealt 2 cards a stack and one more.</summary>
    protected static void WaitForDeal()
    {
        // The count that shows once the deal is done: 52 cards with 4 stacks gives 52 - 8 - 1 =
        // 43.
        string dealt = ((Rules.UseJokers() ? 54 : 52) - Rules.StackCount() * 2 - 1).ToString();
        // The loop gives up after 1000 frames. The 40 extra frames let the last card settle, and
        // the Assert then reports a deal that never finished.
        for (int i = 0; i < 1000 && !(Text("drawPileCount") == dealt && Marker().IsVisible); i++) { Frames(1); }
        Frames(40);
        Assert.Equal(dealt, Text("drawPileCount"));
    }

    protected static string Text(string id)
    {
        return aedApplication.RootWidget.FindWidget(id).Caption;
    }

    protected static Card[] Cards()
    {
        return aedApplication.RootWidget.Children.OfType<Card>().ToArray();
    }

    protected static Card CardAt(int index)
    {
        return Cards().First(c => c.SlotIndex == index);
    }

    /// <summary>The stack marker: the one static image that is neither a card nor the deck.</summary>
    protected static aedStaticImage Marker()
    {
        return aedApplication.RootWidget.Children.OfType<aedStaticImage>().First(w => !(w is Card) && w.ID != "deck");
    }

    protected static void MoveTo(int x, int y)
    {
        Sdl.SDL_WarpMouse((short)x, (short)y);
        Frames(2);
    }

    protected static void Click(int x, int y)
    {
        MoveTo(x, y);
        SdlInput.PushButton(Sdl.SDL_MOUSEBUTTONDOWN, x, y);
        SdlInput.PushButton(Sdl.SDL_MOUSEBUTTONUP, x, y);
        Frames(2);
    }

    protected static void Click(aedWidget widget)
    {
        aedRect pos = widget.GetScreenPosition();
        // The click lands at the horizontal middle and at most 10 pixels down, so a tall widget is
        // hit near its top.
        Click(pos.X + pos.Width / 2, pos.Y + Math.Min(pos.Height / 2, 10));
    }

    /// <summary>Opens the Game menu by moving onto it and clicks its item of that number.</summary>
    protected static void Menu(int item)
    {
        // Moving onto the Game menu opens it; no click is needed.
        MoveTo(575, 10);
        aedRect menu = aedApplication.RootWidget.FindWidget("menuBar").Children.OfType<aedMenu>().Single().GetScreenPosition();
        int height = aedApplication.RootWidget.Font.Height + 3;
        // Rows are font height + 3 tall and start 3 pixels below the menu's top. With height 15,
        // item 2 is clicked at menu.Y + 3 + 30 + 7.
        Click(menu.X + 20, menu.Y + 3 + item * height + height / 2);
        MoveTo(300, 550);
    }

    protected const int NewGame = 0, Undo = 1, FinishRound = 2, LoadGame = 3, SaveAndQuit = 4, Statistics = 5, ReloadSettings = 6;

    /// <summary>The open dialog's button with that standard caption (65000 OK, 65001 Yes, 65002 No).</summary>
    protected static void Answer(int caption)
    {
        Click(aedApplication.RootWidget.FindWidget("DLG_" + caption));
    }

    protected static string DialogMessage()
    {
        aedWidget message = aedApplication.RootWidget.FindWidget("DLG_messagearea");
        return message == null ? null : message.Caption;
    }

    protected static void Type(string text)
    {
        foreach (char c in text)
        {
            SdlInput.PushKey(c, c);
            Frames(1);
        }
    }

    /// <summary>Writes a saved game and resumes it with Load game, Yes: a known deal.</summary>
    protected static void Resume(string saved)
    {
        // Spaces stand for line breaks. Two spaces in a row make an empty line, such as an empty
        // discard pile.
        File.WriteAllText(LastGameFile, saved.Replace(' ', '\n'));
        Menu(LoadGame);
        Answer(65001);
    }

    /// <summary>Clicks card j of stack i where it shows (the cards lie 30 pixels apart).</summary>
    protected static void ClickCard(int stack, int position)
    {
        // The click falls 35 pixels right of the stack's x and 10 pixels below the card's top.
        // Card 1 of stack 0 is hit at (45, 80).
        Click(Rules.StackPositions()[stack] + 35, 40 + 30 * position + 10);
    }

    /// <summary>The color of a screen pixel as the last frame drew it, as "r,g,b".</summary>
    protected static string Pixel(int x, int y)
    {
        byte r, g, b;
        SdlInput.ReadPixel(Sdl.SDL_GetVideoSurface(), x, y, out r, out g, out b);
        return r + "," + g + "," + b;
    }

    protected static void ClickDeck()
    {
        Click(aedApplication.RootWidget.FindWidget("deck"));
    }
}
