using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI {
	/******************************************************************/
	/// <summary>
	/// Class for rendering text, and working with font resources.
	/// </summary>
	/******************************************************************/
	public class aedFont : IDisposable {
		/// <summary>
		/// Native SDL_ttf font handle. IntPtr.Zero means no font is loaded, and every member either
		/// checks for it or passes it straight to SDL_ttf.
		/// </summary>
		private IntPtr data = IntPtr.Zero;

		/******************************************************************/
		/// <summary>
		/// Read/write access to the font's style.
		/// </summary>
		/******************************************************************/
		public aedFontStyles FontStyle {
			get {
				// The style bitmask comes back as an int, and parsing its numeric string yields
				// the enum value with that number. With no font loaded this reports Normal.
				if (data != IntPtr.Zero)
					return (aedFontStyles)Enum.Parse(
					  typeof(aedFontStyles), SdlTtf.TTF_GetFontStyle(data).ToString());
				else
					return aedFontStyles.Normal;
			}
			// With no font loaded this does nothing, so a style set before OpenFont is not kept.
			set { if (data != IntPtr.Zero) SdlTtf.TTF_SetFontStyle(data, (int)value); }
		}
		/******************************************************************/
		/// <summary>
		/// Readonly access to the font's height, -1 if not loaded.
		/// </summary>
		/******************************************************************/
		public int Height {
			get { if (data == IntPtr.Zero) return -1; else return SdlTtf.TTF_FontHeight(data); }
		}

		/******************************************************************/
		/// <summary>
		/// Loads a font into memory from a supported TrueType file.
		/// </summary>
		/******************************************************************/
		public bool OpenFont(string filename, int pointsize) {
			// Closing first releases any earlier font, so reopening replaces the handle instead of
			// leaking it.
			CloseFont();
			data = SdlTtf.TTF_OpenFont(filename, pointsize);
			// On failure this returns false and the object is left with no font, because the old
			// one was already closed.
			return data != IntPtr.Zero;
		}

		/******************************************************************/
		/// <summary>
		/// Loads a font from a data stream.
		/// </summary>
		/******************************************************************/
		public bool OpenFont(IntPtr fontdata, int datasize, int pointsize) {
			CloseFont();
			IntPtr ctx = Sdl.SDL_RWFromMem(fontdata, datasize);
			// Passing 1 as freesrc hands the RW context to SDL_ttf, which frees it when the font
			// is closed.
			data = SdlTtf.TTF_OpenFontRW(ctx, 1, pointsize);
			return data != IntPtr.Zero;
		}

		/******************************************************************/
		/// <summary>
		/// Free data structures allocated by loading the font.
		/// </summary>
		/******************************************************************/
		public void CloseFont() {
			if (data != IntPtr.Zero) {
				SdlTtf.TTF_CloseFont(data);
				data = IntPtr.Zero;
			}
		}

		/******************************************************************/
		/// <summary>
		/// Calculates the pixel width and height of a string based on the
		/// loaded font.
		/// </summary>
		/// <param name="text">Zero-terminated string to calculate.</param>
		/// <param name="w">Reference to an integer variable to fill with width.</param>
		/// <param name="h">Reference to an integer variable to fill with height.</param>
		/******************************************************************/
		public void GetTextSize(string text, ref short w, ref short h) {
			// Width is the sum of each glyph's advance. For example, advances of 7, 8 and 7 give w
			// = 22. Both results are cast to short.
			int width = 0, minx = 0, maxx = 0, miny = 0, maxy = 0, advance = 0;
			foreach (char ch in text.ToCharArray()) {
				SdlTtf.TTF_GlyphMetrics(data, (short)ch, out minx, out maxx, out miny, out maxy, out advance);
				width += advance;
			}
			w = (short)width;
			// Height is the font's line height, not a measure of this particular text.
			h = (short)SdlTtf.TTF_FontHeight(data);
		}

		/******************************************************************/
		/// <summary>
		/// Render text to a view surface, borrowing any specific rendering
		/// properties from the target.
		/// </summary>
		/******************************************************************/
		public IntPtr RenderText(string text, aedColor color) {
			return RenderText(aedRenderType.Solid, text, color, null);
		}
		/******************************************************************/
		/// <summary>
		/// Render text to a view surface, borrowing any specific rendering
		/// properties from the target.
		/// </summary>
		/******************************************************************/
		public IntPtr RenderText(aedRenderType type, string text, aedColor color) {
			return RenderText(type, text, color, null);
		}
		/******************************************************************/
		/// <summary>
		/// Render text to a view surface, borrowing any specific rendering
		/// properties from the target.
		/// </summary>
		/// <remarks>
		/// The caller must manage the returned surface themselves,
		/// and is required to free the resources by calling SDL_FreeSurface.
		/// </remarks>
		/******************************************************************/
		public IntPtr RenderText(aedRenderType type, string text, aedColor color, aedColor bgcolor) {
			// EnableUnicode selects the UNICODE variants instead of the Text ones. The caller owns
			// the returned surface.
			switch (type) {
				case aedRenderType.Blended:
					if (aedApplication.EnableUnicode)
						return SdlTtf.TTF_RenderUNICODE_Blended(data, text, color);
						else
							return SdlTtf.TTF_RenderText_Blended(data, text, color);
						// Only Shaded uses bgcolor. The overloads that pass null never reach this
						// case unless they ask for Shaded.
						case aedRenderType.Shaded:
							if (aedApplication.EnableUnicode)
								return SdlTtf.TTF_RenderUNICODE_Shaded(data, text, color, bgcolor);
							else
								return SdlTtf.TTF_RenderText_Shaded(data, text, color, bgcolor);
						case aedRenderType.Solid:
							if (aedApplication.EnableUnicode)
								return SdlTtf.TTF_RenderUNICODE_Solid(data, text, color);
							else
								return SdlTtf.TTF_RenderText_Solid(data, text, color);
						// An unknown render type gives IntPtr.Zero, the same result as a failed
						// render, so callers must check for zero.
						default: return IntPtr.Zero;
					}
				}

				/******************************************************************/
				/// <summary>
				/// Render text to a target surface.
				/// </summary>
				/******************************************************************/
				public void RenderText(IntPtr surface, short x, short y, string text, aedColor color) {
					RenderText(aedRenderType.Solid, surface, x, y, text, color, null);
				}
				/******************************************************************/
				/// <summary>
				/// Render text to a target surface.
				/// </summary>
				/******************************************************************/
				public void RenderText(aedRenderType type, IntPtr surface, short x, short y, string text, aedColor color, aedColor bgcolor) {
					IntPtr textSurface = RenderText(type, text, color, bgcolor);
					// Zero means a failed render or an unknown type, so nothing is drawn and
					// nothing needs freeing.
					if (textSurface == IntPtr.Zero)
						return;
					Sdl.SDL_Rect src = Utils.GetRectFromSurface(textSurface);
					Sdl.SDL_Rect dest = new Sdl.SDL_Rect(x, y, src.w, src.h);
					// The text surface is flagged for alpha blending at full surface opacity
					// before the blit.
					Sdl.SDL_SetAlpha(textSurface, (int)aedSurfaceFlags.AlphaBlending, 255);
					DrawLibs.BlitRGBA(textSurface, ref src, surface, ref dest);
					// The temporary text surface is freed here. The target surface stays with the
					// caller.
					Sdl.SDL_FreeSurface(textSurface);
				}

				/******************************************************************/
				/// <summary>
				/// Called to release resources within the class.
				/// </summary>
				/******************************************************************/
				public void Dispose() {
					Dispose(true);
				}

				/******************************************************************/
				/// <summary>
				/// Called to release resources within the class.
				/// </summary>
				/******************************************************************/
				protected virtual void Dispose(bool isDisposing) {
					// CloseFont checks for zero, so calling Dispose more than once is harmless.
					CloseFont();
				}
			}
		}
