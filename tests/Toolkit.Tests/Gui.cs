/*
 * Sets up a fresh SDL and toolkit session for each test and drives it the way a running program
 * would. Input is pushed as SDL events, Pump drains the queue through aedApplication.PollEvent,
 * updates the widget tree and renders it, and Pixel reads the drawn colours back. SDL and
 * aedApplication are process-wide state, so the assembly attribute turns off parallel test runs.
 * xUnit builds a new instance for each test and calls Dispose after it, which tears the session
 * down again.
 */
using System;
using System.IO;
using Tao.Sdl;
using Xunit;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts SDL (dummy video) and the toolkit for one test, and sends it input as SDL events.
/// </summary>
public abstract class Gui : IDisposable
{
	protected IntPtr screen;

	protected Gui()
	{
		// Both drivers must be set before SDL_Init reads the environment; the dummy drivers let
		// the tests run without a display or sound device.
		Environment.SetEnvironmentVariable("SDL_VIDEODRIVER", "dummy");
		Environment.SetEnvironmentVariable("SDL_AUDIODRIVER", "dummy");
		// Relative resource paths used by the tests, such as images|image.png, resolve against the
		// current directory, so it is pinned to the folder of the test binaries.
		Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
		Assert.Equal(0, Sdl.SDL_Init(Sdl.SDL_INIT_VIDEO | Sdl.SDL_INIT_TIMER));
		screen = Sdl.SDL_SetVideoMode(640, 480, 32, Sdl.SDL_SWSURFACE);
		aedApplication.Initialize();
		aedApplication.AddFontPath("/usr/share/fonts/truetype/dejavu/");
		aedApplication.DefaultFontName = "DejaVuSans";
		new aedWidget(640, 480);
	}

	public void Dispose()
	{
		aedApplication.Dispose();
		Sdl.SDL_Quit();
	}

	protected static T Widget<T>(string id) where T : aedWidget
	{
		return (T)aedApplication.RootWidget.FindWidget(id);
	}

	protected static void Load(string xml)
	{
		new aedXmlFile().LoadFromString("<layout>" + xml + "</layout>", aedApplication.RootWidget);
		Pump();
	}

	/// <summary>Handles the queued events, then renders everything, as a program's loop does.</summary>
	protected static void Pump()
	{
		Sdl.SDL_Event evt = new Sdl.SDL_Event();
		while (aedApplication.PollEvent(ref evt)) { }
		aedApplication.RootWidget.UpdateAllChildren(20);
		aedApplication.RenderAll();
	}

	protected static void MoveTo(int x, int y)
	{
		// SDL_WarpMouse queues a motion event, and the following Pump delivers it to the widgets
		// under the new position.
		Sdl.SDL_WarpMouse((short)x, (short)y);
		Pump();
	}

	protected static void Click(int x, int y)
	{
		MoveTo(x, y);
		// Press and release are both queued before a single Pump, so they are handled in one pass
		// in that order.
		Button(Sdl.SDL_MOUSEBUTTONDOWN, x, y);
		Button(Sdl.SDL_MOUSEBUTTONUP, x, y);
		Pump();
	}

	protected static void Button(int type, int x, int y)
	{
		SdlInput.PushButton(type, x, y);
	}

	protected static void Key(int sym, char unicode)
	{
		SdlInput.PushKey(sym, unicode);
		Pump();
	}

	protected static void Type(string text)
	{
		// Each character serves as both key symbol and unicode value, and each one is pumped on
		// its own.
		foreach (char c in text) { Key(c, c); }
	}

	/// <summary>The color of a pixel on the screen as drawn by the last RenderAll.</summary>
	protected static aedColor Pixel(int x, int y)
	{
		return Pixel(Sdl.SDL_GetVideoSurface(), x, y);
	}

	protected static aedColor Pixel(IntPtr surface, int x, int y)
	{
		byte r, g, b;
		SdlInput.ReadPixel(surface, x, y, out r, out g, out b);
		return new aedColor(r, g, b, 255);
	}

	protected static void AssertColor(aedColor expected, aedColor actual)
	{
		// Comparing the string forms compares the colours' printed values rather than the objects
		// themselves.
		Assert.Equal(expected.ToString(), actual.ToString());
	}
}
