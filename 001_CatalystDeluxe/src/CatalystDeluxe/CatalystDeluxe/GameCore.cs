using System;
using Tao.Sdl;
using CyneRix.SDLWinMgr;

#region Session
internal sealed class Session
{
    #region Fields
    private static Sdl.SDL_Rect screenRect;
    private static GameController controller;
    public static SoundPlayer Sound;

    public static IntPtr ScreenSurface = IntPtr.Zero;
    public static bool KeepRunning = true;
    public static int Counter = 0;

    private static string statusText = string.Empty;
    private static string dataPath = Utils.GetAbsoluteFilePath(StringResourceLoader.LoadString(1966440512));
    private static IntPtr backgroundSurface = IntPtr.Zero;
    private static bool initialized = false;
    #endregion
}
#endregion
