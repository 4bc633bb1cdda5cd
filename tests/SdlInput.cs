/*
 * Builds SDL mouse-button and key-down events and pushes them onto SDL's event queue as simulated
 * input, and reads one pixel's colour back from a surface.
 */
using System;
using System.Runtime.InteropServices;
using Tao.Sdl;
using CyneRix.SDLWinMgr;

/// <summary>SDL events pushed as a person's input, and pixels read back (shared by both test projects).</summary>
public static class SdlInput
{
	public static void PushButton(int type, int x, int y)
	{
		Sdl.SDL_Event evt = new Sdl.SDL_Event();
		evt.button.type = (byte)type;
		// Button 1 is SDL's left mouse button.
		evt.button.button = 1;
		evt.button.x = (short)x;
		evt.button.y = (short)y;
		Sdl.SDL_PushEvent(out evt);
	}

	public static void PushKey(int sym, char unicode)
	{
		Sdl.SDL_Event evt = new Sdl.SDL_Event();
		evt.key.type = (byte)Sdl.SDL_KEYDOWN;
		evt.key.keysym.sym = sym;
		evt.key.keysym.unicode = (short)unicode;
		Sdl.SDL_PushEvent(out evt);
	}

	public static void ReadPixel(IntPtr surface, int x, int y, out byte r, out byte g, out byte b)
	{
		Sdl.SDL_Surface s = Utils.GetSurfaceObjectFromPointer(surface);
		// The byte offset assumes 4 bytes per pixel: pitch 640, x=2, y=3 gives 3*640+2*4 = 1928.
		Sdl.SDL_GetRGB(Marshal.ReadInt32(s.pixels, y * s.pitch + x * 4), s.format, out r, out g, out b);
	}
}
