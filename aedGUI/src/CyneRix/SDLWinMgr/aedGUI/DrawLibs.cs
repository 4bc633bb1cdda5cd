/*
 * Draws onto SDL surfaces through SDL and SDL_gfx. CreateSurface builds an RGBA surface whose
 * masks put the bytes in R, G, B, A memory order. ConvertSurface then swaps that surface for a
 * display-format copy with alpha and frees the original. Most shape helpers pass coordinates,
 * narrowed to short, and the four channels of an aedColor on to SDL_gfx. DrawRoundedRectangle
 * instead plots each pixel itself through DrawPixel, the gradients paint one-pixel strips with
 * SDL_FillRect, and DrawArrow turns a direction and size into three vertices for DrawTriangle and,
 * optionally, FillTriangle.
 */
using System;
using System.Runtime.InteropServices;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Drawing helpers for SDL surfaces.
	/// </summary>
	public class DrawLibs
	{
		/// <summary>
		/// Blits an RGBA surface onto another, blending both the colors and the alpha channel, so that
		/// text shows on transparent widgets (Tao.Sdl's binding passes dstrect by value; SDL_gfx takes a pointer).
		/// </summary>
		[DllImport ("SDL_gfx.dll", EntryPoint = "SDL_gfxBlitRGBA", CallingConvention = CallingConvention.Cdecl)]
		public static extern int BlitRGBA (IntPtr src, ref Sdl.SDL_Rect srcrect, IntPtr dst, ref Sdl.SDL_Rect dstrect);

		/// <summary>
		/// Locks only surfaces that SDL reports as needing a lock before direct pixel access, and
		/// ignores a null pointer; pair each call with SurfaceUnlock on the same surface.
		/// </summary>
		public static void SurfaceLock (IntPtr surface)
		{
			if (surface == IntPtr.Zero)
				return;

			if (Sdl.SDL_MUSTLOCK (surface) == 1)
			{
				Sdl.SDL_LockSurface (surface);
			}
		}

		/// <summary>
		/// Makes the same SDL_MUSTLOCK test as SurfaceLock, so the lock and unlock decisions agree
		/// for a given surface.
		/// </summary>
		public static void SurfaceUnlock (IntPtr surface)
		{
			if (surface == IntPtr.Zero)
				return;
			if (Sdl.SDL_MUSTLOCK (surface) == 1)
				Sdl.SDL_UnlockSurface (surface);
		}

		public static IntPtr CreateSurface (uint flags, int width, int height)
		{
			// Takes the bits per pixel from the application's pixel format.
			return CreateSurface (flags, width, height, aedApplication.PixelFormat.BitsPerPixel);
		}
		public static IntPtr CreateSurface (uint flags, int width, int height, int bpp)
		{
			aedApplication.Log.LogMessage (aedLogMessageType.Debug, string.Format(
										 "CreateSurface called = flags: {0}, size: {1}x{2}, bpp: {3} ", flags, width, height, bpp));
			/*
			 * Masks are:
			 * R = 0xff000000;
			 * G = 0x00ff0000;
			 * B = 0x0000ff00;
			 * A = 0x000000ff;
			 */
			uint rmask, gmask, bmask, amask;
			rmask = 0xff000000;
			gmask = 0x00ff0000;
			bmask = 0x0000ff00;
			amask = 0x000000ff;
			// On a little-endian host (1234) the red mask moves to the low byte, so in both byte
			// orders the channels lie in memory as R, G, B, A.
			if (Sdl.SDL_BYTEORDER == 1234)
			{
				rmask = 0x000000ff;
				gmask = 0x0000ff00;
				bmask = 0x00ff0000;
				amask = 0xff000000;
			}
			IntPtr sf = Sdl.SDL_CreateRGBSurface (flags, width, height, bpp,
				rmask, gmask, bmask, amask);
			// A failed creation is logged as fatal but not thrown. The null pointer then reaches
			// ConvertSurface, which logs again and returns IntPtr.Zero, so callers must check the
			// result.
			if (sf == IntPtr.Zero)
			{
				// error was encountered...
				aedApplication.Log.LogMessage (aedLogMessageType.Fatal,
					"Couldn't create SDL surface: " + Sdl.SDL_GetError ());
			}
			return ConvertSurface (sf);
		}
		/// <summary>
		/// Returns a display-format copy with an alpha channel and frees the input, so the caller
		/// must stop using the pointer it passed in and owns only the returned one.
		/// </summary>
		public static IntPtr ConvertSurface (IntPtr surface)
		{
			if (surface == IntPtr.Zero)
			{
				aedApplication.Log.LogMessage (aedLogMessageType.Error, "ERROR -- Attempted to convert a null surface.");
				return IntPtr.Zero;
			}
			IntPtr output = Sdl.SDL_DisplayFormatAlpha (surface);
			Sdl.SDL_FreeSurface (surface);
			return output;
		}

		public static void DrawPixel (IntPtr surface, int x, int y, aedColor color)
		{
			// The casts to short wrap coordinates outside -32768..32767; the other SDL_gfx
			// wrappers below cast the same way.
			SdlGfx.pixelRGBA (surface, (short)x, (short)y, color.RedValue, color.GreenValue, color.BlueValue, color.Alpha);
		}

		public static void DrawLine (IntPtr surface, int x1, int y1, int x2, int y2, aedColor color)
		{
			SdlGfx.lineRGBA (surface, (short)x1, (short)y1, (short)x2, (short)y2, color.RedValue, color.GreenValue, color.BlueValue, color.Alpha);
		}

		public static void DrawRect (IntPtr surface, int x, int y, int width, int height, aedColor color)
		{
			// Zero or negative sizes draw nothing.
			if (width <= 0 || height <= 0)
				return;

			SdlGfx.rectangleRGBA (surface, (short)x, (short)y, (short)width, (short)height, color.RedValue, color.GreenValue, color.BlueValue, color.Alpha);
		}

		public static void DrawRoundedRectangle (IntPtr surface, int x0, int y0, int w, int h, int corner, aedColor color)
		{
			// Returns early only on an exact zero width or height.
			if (w == 0 || h == 0)
			//Sanity check
			{
				return;
			}

			int r = 0;
			// Lowers the radius by one, then clamps it against the shorter side r. Example with
			// w=10, h=20: a corner of 5 becomes 4 and is kept. A corner of 9 becomes 8, and
			// because 8+2 equals r it drops to 7. A corner of 12 becomes 11, passes r and is set
			// to 0, which gives square corners. A corner of 1 also ends at 0.
			if (corner != 0)
			{
				/* Restrict corner radius to reasonable values */
				r = (w < h) ? w : h;
				corner--;

				if (corner != 0 && corner + 2 >= r)
				{
					if (corner + 2 == r)
					{
						corner--;
					}
					else
					{
						corner = 0;
					}
				}
			}

			// Decision variables of the midpoint circle: dp decides when the arc steps inward, and
			// cinc and skip are the amounts added to it in each case.
			int dp = 3 - (corner << 1);
			int cinc = 10 - (corner << 2);
			int skip = 6;
			// The straight edges leave out the radius at both ends, and left/top and right/bottom
			// are the centres of the corner arcs. Example with x0=0, w=10, corner=4: straightW=2,
			// left=4, right=5.
			int straightW = w - (corner << 1);
			int left = x0 + corner;
			int straightH = h - (corner << 1);
			int top = y0 + corner;
			int right = left + straightW - 1;
			int bottom = top + straightH - 1;

			/* Horizontal sides, top and bottom, of rectangle */
			int x = 0;
			// The post-decrement runs this loop exactly straightW times, drawing the top row at y0
			// and the bottom row at y0+h-1.
			while (straightW-- > 0)
			{
				DrawPixel (surface, x0 + corner + x, y0, color);
				DrawPixel (surface, x0 + corner + x, y0 + h - 1, color);
				x++;
			}

			/* Vertical sides, left and right, of rectangle */
			x = 0;
			while (straightH-- > 0)
			{
				DrawPixel (surface, x0, y0 + corner + x, color);
				DrawPixel (surface, x0 + w - 1, y0 + corner + x, color);
				x++;
			}

			/* Midpoint circle algorithm for the four corners */
			for (int y = 0; y < corner; y++)
			{
				// Plots eight symmetric points per step, two per corner. Here corner is the arc's
				// horizontal offset: it shrinks whenever dp is non-negative, and the loop ends
				// when y catches up with it at the diagonal. The first points meet the straight
				// edges, e.g. (left-corner, top) = (x0, y0+corner).
				DrawPixel (surface, left - corner, top - y, color);
				DrawPixel (surface, left - y, top - corner, color);
				DrawPixel (surface, right + y, top - corner, color);
				DrawPixel (surface, right + corner, top - y, color);
				DrawPixel (surface, right + y, bottom + corner, color);
				DrawPixel (surface, right + corner, bottom + y, color);
				DrawPixel (surface, left - y, bottom + corner, color);
				DrawPixel (surface, left - corner, bottom + y, color);

				// A non-negative dp means the midpoint lies outside the arc, so the offset moves
				// one pixel inward.
				if (dp >= 0)
				{
					dp += cinc;
					cinc += 8;
					corner--;
				}
				else
				{
					dp += skip;
					cinc += 4;
				}
				skip += 4;
			}
		}

		public static void DrawTriangle (IntPtr surface, int[] x, int[] y, aedColor color)
		{
			SdlGfx.trigonRGBA (surface,
							   (short)(x[0]), (short)y[0],
								 (short)(x[1]), (short)y[1],
									(short)(x[2]), (short)y[2],
										color.RedValue, color.GreenValue, color.BlueValue, color.Alpha);
		}

		public static void FillTriangle (IntPtr surface, int[] x, int[] y, aedColor color)
		{
			SdlGfx.filledTrigonRGBA (surface,
									  (short)(x[0]), (short)y[0],
										(short)(x[1]), (short)y[1],
										   (short)(x[2]), (short)y[2],
											color.RedValue, color.GreenValue, color.BlueValue, color.Alpha);
		}

		public static void DrawCircle (IntPtr surface, int x, int y, int radius, aedColor color)
		{
			SdlGfx.circleRGBA (surface, (short)x, (short)y, (short)radius,
								color.RedValue, color.GreenValue, color.BlueValue, color.Alpha);
		}

		public static void FillCircle (IntPtr surface, int x, int y, int radius, aedColor color)
		{
			SdlGfx.filledCircleRGBA (surface, (short)x, (short)y, (short)radius,
							 color.RedValue, color.GreenValue, color.BlueValue, color.Alpha);
		}

		public static void VerticalGradient (IntPtr surface, Sdl.SDL_Color c1, Sdl.SDL_Color c2)
		{
			VerticalGradient (surface, c1, c2, 255);
		}

		/// <summary>
		/// Covers the whole surface, using its rectangle from Utils.GetRectFromSurface.
		/// </summary>
		public static void VerticalGradient (IntPtr surface, Sdl.SDL_Color c1, Sdl.SDL_Color c2, byte alpha)
		{
			Sdl.SDL_Rect gradRect = Utils.GetRectFromSurface (surface);
			VerticalGradient (surface, gradRect, c1, c2, alpha);
		}

		public static void VerticalGradient (IntPtr surface, Sdl.SDL_Rect gradRect, Sdl.SDL_Color c1, Sdl.SDL_Color c2)
		{
			VerticalGradient (surface, gradRect, c1, c2, 255);
		}

		public static void VerticalGradient (IntPtr surface, Sdl.SDL_Rect gradRect, Sdl.SDL_Color c1, Sdl.SDL_Color c2, byte alpha)
		{
			// Reads the surface struct only for its pixel format, which the colour mapping needs.
			Sdl.SDL_Surface sdlSurf = Utils.GetSurfaceObjectFromPointer (surface);
			// Equal RGB needs a single fill; the alpha always comes from the parameter, never from
			// c1 or c2.
			if ((c1.r == c2.r && c1.g == c2.g && c1.b == c2.b))
			{
				Sdl.SDL_FillRect (surface, ref gradRect,
					Sdl.SDL_MapRGBA (sdlSurf.format, (byte)c1.r, (byte)c1.g, (byte)c1.b, alpha));
			}
			else
			{
				short width = gradRect.w;
				short height = gradRect.h;
				byte c1r = c1.r;
				byte c1g = c1.g;
				byte c1b = c1.b;
				byte c2r = c2.r;
				byte c2g = c2.g;
				byte c2b = c2.b;
				// A zero height skips the loop, so the divisions below never run with zero.
				for (short j = 0; j < height; j++)
				{
					// Row j mixes the colours in the ratio j/height, flooring each term on its
					// own. The result never exceeds the larger input, so the byte conversion
					// cannot overflow. Example with height=4, c1r=0, c2r=200: the rows get 0, 50,
					// 100 and 150, so the last row stops short of c2.
					byte newR = Convert.ToByte ((c2r * j / height) + ((c1r * (height - j)) / height));
					byte newG = Convert.ToByte ((c2g * j / height) + ((c1g * (height - j)) / height));
					byte newB = Convert.ToByte ((c2b * j / height) + ((c1b * (height - j)) / height));
					Sdl.SDL_Rect fillRect = new Sdl.SDL_Rect (gradRect.x, Utils.GetShort (gradRect.y + j), width, 1);
					int sdlColor = Sdl.SDL_MapRGBA (sdlSurf.format, newR, newG, newB, alpha);
					// SDL_FillRect stores the mapped value without blending, so the alpha is
					// written into the pixels when the format has an alpha channel.
					Sdl.SDL_FillRect (surface, ref fillRect, sdlColor);

				}
			}
		}

		public static void HorizontalGradient (IntPtr surface, Sdl.SDL_Rect gradRect, Sdl.SDL_Color c1, Sdl.SDL_Color c2)
		{
			HorizontalGradient (surface, gradRect, c1, c2, 255);
		}

		public static void HorizontalGradient (IntPtr surface, Sdl.SDL_Rect gradRect, Sdl.SDL_Color c1, Sdl.SDL_Color c2, byte alpha)
		{
			Sdl.SDL_Surface sdlSurf = Utils.GetSurfaceObjectFromPointer (surface);
			if ((c1.r == c2.r && c1.g == c2.g && c1.b == c2.b))
			{
				Sdl.SDL_FillRect (surface, ref gradRect,
								   Sdl.SDL_MapRGBA (sdlSurf.format, (byte)c1.r, (byte)c1.g, (byte)c1.b, alpha));
			}
			else
			{
				short width = gradRect.w;
				short height = gradRect.h;
				byte c1g = c1.g;
				byte c1r = c1.r;
				byte c1b = c1.b;
				byte c2g = c2.g;
				byte c2r = c2.r;
				byte c2b = c2.b;
				// Uses the same interpolation as VerticalGradient, applied to one-pixel-wide
				// columns across the width.
				for (short i = 0; i < width; i++)
				{
					byte newR = Convert.ToByte ((c2r * i / width) + ((c1r * (width - i)) / width));
					byte newG = Convert.ToByte ((c2g * i / width) + ((c1g * (width - i)) / width));
					byte newB = Convert.ToByte ((c2b * i / width) + ((c1b * (width - i)) / width));
					Sdl.SDL_Rect fillRect = new Sdl.SDL_Rect (Utils.GetShort (gradRect.x + i), gradRect.y, 1, height);
					int sdlColor = Sdl.SDL_MapRGBA (sdlSurf.format, newR, newG, newB, alpha);
					Sdl.SDL_FillRect (surface, ref fillRect, sdlColor);

				}
			}
		}

		public static void DrawArrow (System.IntPtr surface, aedArrowTypes type, int x, int y, int a, aedColor color)
		{
			// Draws the outline only; fillcolor is not read when fill is false.
			DrawArrow (surface, type, x, y, a, color, false, null);
		}

		public static void DrawArrow (IntPtr surface, aedArrowTypes type, int x, int y, int a, aedColor color, bool fill, aedColor fillcolor)
		{
			int[] ax, ay;
			ax = new int[3];
			ay = new int[3];

			// The tip lies 2a/3 beyond (x, y) and the base a/3 behind it, with a base about a
			// wide, all in integer division. Example for ArrowUp with x=y=0, a=9: the vertices are
			// (-4,3), (0,-6) and (4,3).
			switch (type)
			{
				case aedArrowTypes.ArrowUp:
					ax[0] = x - a / 2; ay[0] = y + a / 3;
					ax[1] = x; ay[1] = y - (2 * a / 3);
					ax[2] = x + a / 2; ay[2] = y + a / 3;
					break;
				case aedArrowTypes.ArrowDown:
					ax[0] = x - a / 2; ay[0] = y - (2 * a / 3);
					ax[1] = x; ay[1] = y + a / 3;
					ax[2] = x + a / 2; ay[2] = y - (2 * a / 3);
					break;
				case aedArrowTypes.ArrowRight:
					ax[0] = x - a / 3; ay[0] = y - a / 2;
					ax[1] = x + (2 * a / 3); ay[1] = y;
					ax[2] = x - a / 3; ay[2] = y + a / 2;
					break;
				case aedArrowTypes.ArrowLeft:
					ax[0] = x + a / 3; ay[0] = y - a / 2;
					ax[1] = x - (2 * a / 3); ay[1] = y;
					ax[2] = x + a / 3; ay[2] = y + a / 2;
					break;

			}
			aedApplication.Log.LogMessage (aedLogMessageType.Debug,
				string.Format("Drawing {0} triangle ; ax is [{1},{2},{3}] ; ay is [{4},{5},{6}] ",
				type.ToString (), ax[0], ax[1], ax[2], ay[0], ay[1], ay[2]));
			DrawTriangle (surface, ax, ay, color);
			// The fill is drawn after the outline in fillcolor, which must be non-null when fill
			// is true.
			if (fill)
				FillTriangle (surface, ax, ay, fillcolor);
		}

	}
}
