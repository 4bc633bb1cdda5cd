/*
 * Holds the program's shared session state and its main loop. Main runs Start, then RunFrame until
 * KeepRunning turns false, and always finishes with Stop; when an SdlException escapes it prints
 * ErrorDetail and returns 1. Start loads the widget layout before creating the GameController,
 * because StartGame updates widgets found by id. Menu handlers forward to the controller, which
 * calls ResetScreen and ClearBoard between rounds and plays sounds through Sound.
 */
using System;
using System.IO;
using Tao.Sdl;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;
using CyneRix.CatalystDeluxe;

#region Session
internal sealed class Session
{
    #region Fields
    private static Sdl.SDL_Rect screenRect;
    private static GameController controller;
    public static SoundPlayer Sound;

    /// <summary>
    /// Set by ResetScreen and flipped by RunFrame every frame.
    /// </summary>
    public static IntPtr ScreenSurface = IntPtr.Zero;
    public static bool KeepRunning = true;
    /// <summary>
    /// SDL tick count at the previous frame, used to work out elapsed time.
    /// </summary>
    public static int Counter = 0;

    private static string statusText = string.Empty;
    private static string dataPath = Utils.GetAbsoluteFilePath(StringResourceLoader.LoadString(1966440512));
    private static IntPtr backgroundSurface = IntPtr.Zero;
    private static bool initialized = false;
    #endregion

    #region Main Loop
    [STAThread]
    public static int Main()
    {
        try
        {
            Start();
            while (RunFrame())
            {
            }
            return 0;
        }
        catch (SdlException e)
        {
            Console.Error.WriteLine(e.ErrorDetail);
            return 1;
        }
        finally
        {
            Stop();
        }
    }

    // SDL, the window at the settings' size, the mixer, the toolkit, the layout, the controller and the first game
    internal static void Start()
    {
        // Settings are loaded before SDL starts because ResetScreen takes the window size from
        // them.
        KeepRunning = true;
        Rules.Load();

        if (Sdl.SDL_Init(Sdl.SDL_INIT_VIDEO | Sdl.SDL_INIT_AUDIO | Sdl.SDL_INIT_TIMER) != 0)
        {
            throw new SdlException(StringResourceLoader.LoadString(1966445501));
        }
        // Set only after a successful SDL_Init, so Stop calls SDL_Quit only when SDL is up.
        initialized = true;

        ResetScreen();
        statusText = StringResourceLoader.LoadString(1966445305);
        Sdl.SDL_WM_SetCaption(statusText, statusText);

        // Opens the mixer at the default frequency, format and channels with a 1024 chunk size; a
        // non-zero result means failure.
        if (SdlMixer.Mix_OpenAudio(SdlMixer.MIX_DEFAULT_FREQUENCY, (short)SdlMixer.MIX_DEFAULT_FORMAT, SdlMixer.MIX_DEFAULT_CHANNELS, 1024) != 0)
        {
            throw new SdlException(StringResourceLoader.LoadString(1966445503));
        }
        Sound = new SoundPlayer();

        aedApplication.Initialize();
        aedApplication.AddFontPath(StringResourceLoader.LoadString(1966445006));
        aedApplication.AddFontPath(dataPath);
        aedApplication.DefaultFontName = StringResourceLoader.LoadString(1966445007);
        new aedWidget(screenRect.w, screenRect.h);
        LoadTableBackground();

        aedXmlFile layout = new aedXmlFile();
        layout.LoadFromFile(dataPath + StringResourceLoader.LoadString(1966445002), aedApplication.RootWidget);
        layout.Dispose();
        // Undo starts disabled.
        Helpers.SetFrame(StringResourceLoader.LoadString(1966442624), 2);

        // Created after the layout load, since StartGame writes to widgets found by id.
        controller = new GameController();
        HookMenu();
        controller.StartGame();
        // Restarting the tick counter keeps startup time out of the first frame's elapsed time.
        Counter = Sdl.SDL_GetTicks();
    }

    // one pass of the loop: events, widgets updated, everything rendered and the screen flipped;
    // the deal timer's alarms hold the same lock while they change the widgets
    internal static bool RunFrame()
    {
        lock (typeof(aedApplication))
        {
            Sdl.SDL_Event evt = new Sdl.SDL_Event();
            while (aedApplication.PollEvent(ref evt))
            {
                // Events are drained each frame, and a quit request ends the loop after this frame
                // is drawn.
                if (evt.type == Sdl.SDL_QUIT)
                {
                    KeepRunning = false;
                }
            }

            int now = Sdl.SDL_GetTicks();
            // Widgets get the milliseconds since the previous frame.
            aedApplication.RootWidget.UpdateAllChildren((uint)(now - Counter));
            Counter = now;

            aedApplication.RenderAll();
            Sdl.SDL_Flip(ScreenSurface);
        }

        // The 10 ms pause is taken outside the lock, giving the timer's alarms a chance to take
        // it.
        Sdl.SDL_Delay(10);
        return KeepRunning;
    }

    /// <summary>
    /// Each part is released only if it exists, so Stop also works after a Start that failed
    /// partway. The controller goes first because its Dispose also disposes the widget toolkit.
    /// </summary>
    internal static void Stop()
    {
        lock (typeof(aedApplication))
        {
            if (controller != null)
            {
                controller.Dispose();
                controller = null;
            }

            if (Sound != null)
            {
                Sound.Dispose();
                Sound = null;
                SdlMixer.Mix_CloseAudio();
            }

            if (initialized)
            {
                Sdl.SDL_Quit();
                initialized = false;
            }
        }
    }
    #endregion

    #region Screen
    /// <summary>
    /// Sets a 32-bit software video mode at the settings' size and throws when SDL refuses it. Once
    /// the root widget exists, it is resized and the table background is reloaded.
    /// </summary>
    public static void ResetScreen()
    {
        screenRect = new Sdl.SDL_Rect(0, 0, (short)Rules.ScreenWidth(), (short)Rules.ScreenHeight());
        ScreenSurface = Sdl.SDL_SetVideoMode(screenRect.w, screenRect.h, 32, Sdl.SDL_SWSURFACE);

        if (ScreenSurface == IntPtr.Zero)
        {
            throw new SdlException(StringResourceLoader.LoadString(1966445502));
        }

        if (aedApplication.RootWidget != null)
        {
            aedApplication.RootWidget.SetSize(screenRect.w, screenRect.h);
            LoadTableBackground();
        }
    }

    // hides the cards of the last round
    public static void ClearBoard()
    {
        // Only the root's direct children that are Card widgets are hidden; nothing is disposed.
        foreach (aedWidget widget in aedApplication.RootWidget.Children)
        {
            if (widget is Card)
            {
                widget.Hide();
            }
        }
    }

    /// <summary>
    /// Falls back to the default background name when the named file is missing. The file name ends
    /// with a different suffix string from the one GameController.LoadBackground uses.
    /// </summary>
    private static void LoadTableBackground()
    {
        string name = Rules.Background;
        if (!File.Exists(Utils.GetAbsoluteFilePath(StringResourceLoader.LoadString(1966441116) + name + StringResourceLoader.LoadString(1966445001))))
        {
            name = StringResourceLoader.LoadString(1966441030);
        }

        aedApplication.SetBackgroundImage(StringResourceLoader.LoadString(1966441116) + name + StringResourceLoader.LoadString(1966445001), true);
    }
    #endregion

    #region Menu
    /// <summary>
    /// Binds each menu item, found by id in the menu bar, to its handler on left-button down; the
    /// undo widget itself also triggers undo.
    /// </summary>
    private static void HookMenu()
    {
        aedMenuBar menuBar = (aedMenuBar)aedApplication.RootWidget.FindWidget(StringResourceLoader.LoadString(1966445109));

        menuBar.FindMenuItem(StringResourceLoader.LoadString(1966445101)).MouseLeftButtonDown += new aedEventHandler(OnNewGame);
        menuBar.FindMenuItem(StringResourceLoader.LoadString(1966445102)).MouseLeftButtonDown += new aedEventHandler(OnUndo);
        menuBar.FindMenuItem(StringResourceLoader.LoadString(1966445103)).MouseLeftButtonDown += new aedEventHandler(OnFinishRound);
        menuBar.FindMenuItem(StringResourceLoader.LoadString(1966445104)).MouseLeftButtonDown += new aedEventHandler(OnLoadGame);
        menuBar.FindMenuItem(StringResourceLoader.LoadString(1966445105)).MouseLeftButtonDown += new aedEventHandler(OnSaveAndQuit);
        menuBar.FindMenuItem(StringResourceLoader.LoadString(1966445106)).MouseLeftButtonDown += new aedEventHandler(OnStatistics);
        menuBar.FindMenuItem(StringResourceLoader.LoadString(1966445107)).MouseLeftButtonDown += new aedEventHandler(OnReloadSettings);
        menuBar.FindMenuItem(StringResourceLoader.LoadString(1966445108)).MouseLeftButtonDown += new aedEventHandler(OnQuit);
        aedApplication.RootWidget.FindWidget(StringResourceLoader.LoadString(1966442624)).MouseLeftButtonDown += new aedEventHandler(OnUndo);
    }

    /// <summary>
    /// A running round is finished with the restart flag set instead of a new game starting
    /// directly; a new game starts here only when no round is running.
    /// </summary>
    private static void OnNewGame(object sender, aedEventArgs e)
    {
        if (controller.IsGameRunning())
        {
            controller.FinishRound(true);
            return;
        }

        controller.StartGame();
    }

    private static void OnUndo(object sender, aedEventArgs e)
    {
        controller.UndoLastMove();
    }

    private static void OnFinishRound(object sender, aedEventArgs e)
    {
        controller.FinishRound(false);
    }

    private static void OnLoadGame(object sender, aedEventArgs e)
    {
        controller.LoadGame();
    }

    private static void OnSaveAndQuit(object sender, aedEventArgs e)
    {
        controller.CloseRound(false, true);
    }

    /// <summary>
    /// Lists games played and won for each ruleset with jokers off and on, so two rulesets give
    /// four lines.
    /// </summary>
    private static void OnStatistics(object sender, aedEventArgs e)
    {
        ScoreKeeper scorer = controller.GetScorer();
        string text = StringResourceLoader.LoadString(1966445307);

        foreach (PlayingRuleset ruleset in Enum.GetValues(typeof(PlayingRuleset)))
        {
            foreach (bool useJokers in new bool[] { false, true })
            {
                text += '\n' + string.Format(StringResourceLoader.LoadString(1966445406), ruleset, useJokers, scorer.GamesPlayed(ruleset, useJokers), scorer.GamesWon(ruleset, useJokers));
            }
        }

        Helpers.ShowMessage(text);
    }

    /// <summary>
    /// Rereads the settings and reapplies the card theme, the marker image and the table
    /// background; the screen size is not changed here.
    /// </summary>
    private static void OnReloadSettings(object sender, aedEventArgs e)
    {
        Rules.Load();
        controller.ReloadLayout();
        controller.LoadBackground(Rules.Background);
        LoadTableBackground();
    }

    /// <summary>
    /// The loop ends after the current frame, and Main's finally block then calls Stop.
    /// </summary>
    private static void OnQuit(object sender, aedEventArgs e)
    {
        KeepRunning = false;
    }
    #endregion
}
#endregion
