using System;

namespace CyneRix.SDLWinMgr.aedGUI
{
    /// <summary>
    /// Four directions available with which aedButton may be drawn.
    /// </summary>
    public enum aedArrowTypes : int
    {
        ArrowUp     = 0,
        ArrowDown   = 1,
        ArrowLeft   = 2,
        ArrowRight  = 3
    }


    /// <summary>
    /// Different edges that may be drawn around widget's when certain flags are set.
    /// </summary>
    public enum aedBorderTypes : int
    {
        None = 0,
        Round = 1,
        Squared = 2
    }


    /// <summary>
    /// Button types...
    /// </summary>
    public enum aedButtonTypes
    {
        Round = 0,
        Square = 1,
        /// <summary>
        /// Only these four values convert through Utils.GetArrowTypeFromButtonType; the others
        /// throw there.
        /// </summary>
        ButtonArrowUp = 2,
        ButtonArrowDown = 3,
		ButtonArrowLeft = 4,
		ButtonArrowRight = 5
    }


    /// <summary>
    /// EventHandler delegate for properly handling all widget's events.
    /// </summary>
    public delegate void aedEventHandler(Object o, aedEventArgs e);


    /// <summary>
    /// Lets you know what type of event has fired so you can deal with it.
    /// </summary>
    public enum aedEvents : int
    {
        MouseLeftButtonDown = 1000,
        MouseLeftButtonUp = 1001,
        MouseRightButtonDown = 1002,
        MouseRightButtonUp = 1003,
        MouseMiddleButtonDown = 1004,
        MouseMiddleButtonUp = 1005,
        MouseMove = 1006,
        MouseEnter = 1007,
        MouseLeave = 1008,
        GotFocus = 1500,
        LostFocus = 1501,
        KeyDown = 2000,
        TextChanged = 3000,
        ScreenResolutionChanged = 4000,
        StateChanged = 5000,
        WindowClosed = 5001,
        TimerAlarm = 6000,
        ValueChanged = 7000,
    }

    /// <summary>
    /// Fonts can now be styled against the.
    /// </summary>
    [Flags]
    public enum aedFontStyles : int
    {
        /// <summary>
        /// These are flags and can be combined. Bold | Underline is 5.
        /// </summary>
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4
    }


    /// <summary>
    /// Text may be justified according to various widgets.
    /// </summary>
    public enum aedJustifications : int
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named member.
        /// </summary>
        Left = 1,
        Center = 2,
        Right = 3,
    }
    
    /// <summary>
    /// Key Events for sending and recieving keyboard input.
    /// </summary>
    public struct aedKeyEvent
    {
        // The key code for the key that was pressed.
        public Int32 KeyCode;

        // The unicode alpha-numeric value for the key that was pressed.
        public Int32 Unicode;
    }
    

    /// <summary>
    /// When logging something, you can specify a level to extend with the appopriate bit-set...
    /// </summary>
    public enum aedLogLevels : int
    {
        /// <summary>
        /// Each level is a bit mask over the aedLogMessageType values. All (0xF) covers Notice,
        /// Warning, Error and Fatal. Debug (0x1F) adds the Debug bit 0x10.
        /// </summary>
        NoticesOnly = 0x1, // 00000000000000000000000000000001
        All = 0xF, // 00000000000000000000000000001111

        Debug = 0x1f // 00000000000000000000000000011111
    }


    /// <summary>
    /// This is used for the type of message that you are try to log.
    /// </summary>
    public enum aedLogMessageType : int
    {
        /// <summary>
        /// Each type is a single bit, so it lines up with the masks in aedLogLevels.
        /// </summary>
        Notice  = 0x1,  // 00000000000000000000000000000001
        Warning = 0x2,  // 00000000000000000000000000000010
        Error   = 0x4,  // 00000000000000000000000000000100
        Fatal   = 0x8,  // 00000000000000000000000000001000

        Debug   = 0x10  // 00000000000000000000000000010000
    }

    /// <summary>
    /// Which axis should the widget apply it's dimensions to?
    /// </summary>
    public enum aedOrientation : int
    {
        Horizontal = 0,
        Vertical = 1
    }


    /// <summary>
    /// Different font rendering types.
    /// </summary>
    public enum aedRenderType : int
    {
        Solid = 0,
        Shaded = 1,
        Blended = 2
    }

    /// <summary>
    /// Surface flags for SDL_SetAlpha and DrawLibs.CreateSurface.
    /// </summary>
    public enum aedSurfaceFlags : int
    {
        /// <summary>
        /// This has the same value as SDL_SRCALPHA, so it can be passed to SDL as it is.
        /// </summary>
        AlphaBlending = Tao.Sdl.Sdl.SDL_SRCALPHA
    }

    /// <summary>
    /// aedWindowFlags
    /// </summary>
    [Flags]
    public enum aedWindowFlags : int
    {
        /// <summary>
        /// This mode really strips the window, no actual AED windowing borders or header.
        /// </summary>
        Plain = 0,

        Resizeable = 1,

        Moveable = 2,

        Titlebar = 4,

        CloseButton = 8,

        /// <summary>
        /// NormalWindow equals 15 and leaves out MaxButton and MinButton.
        /// </summary>
        NormalWindow = Resizeable | Moveable | Titlebar | CloseButton,

        MaxButton = 16,

        /// <summary>
        /// AllOptions below equals 63. Plain is 0 and adds no bit.
        /// </summary>
        MinButton = 32,

        /// <summary>
        /// This mode uses all window-flags, but does not turn off the background.
        /// </summary>
        AllOptions = Plain | Resizeable | Moveable | Titlebar | CloseButton | MaxButton | MinButton
    }
}
