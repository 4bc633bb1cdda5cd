/*
 * Draws a widget's caption into a cached surface, either as one aligned line or word-wrapped into
 * several lines. Every setter except Caption's calls ResetCachedCaption to mark that cache stale,
 * and the style and size setters also call updateFont. Render rebuilds the cache when it is
 * missing or stale and otherwise just reblits it with the current alpha. GetRenderedHeight gives
 * the wrapped height, rendering first if no height is known yet.
 */
using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI {
	/******************************************************************/
	/// <summary>
	/// Widget for rendering static text in a window.
	/// </summary>
	/******************************************************************/
	public class aedStaticText : aedWidget {
		private IntPtr cachedLabelText = IntPtr.Zero;
		private byte fontSize;
		private bool textBold;
		private bool textUnderline;
		protected aedColor textColor;
		protected aedJustifications textAlign = aedJustifications.Left;
		private bool wordWrap;
		private short wordWrappedHeight;
		private bool captionChanged = false;

		/******************************************************************/
		/// <summary>
		/// Read/write access to the "widget caption" property.
		/// </summary>
		/******************************************************************/
		public override string Caption {
			get {
				string realCaption = base.Caption;
				// The literal two-character text backslash-n becomes a real newline, which the
				// word-wrap pass treats as a line break.
				return realCaption.Replace(@"\n", "\n");
			}
			set {
				base.Caption = value;
				this.ResetCachedCaption();
			}
		}
		/******************************************************************/
		/// <summary>
		/// Read/write access to the "font size" property.
		/// </summary>
		/******************************************************************/
		public byte FontSize {
			get { return fontSize; }
			set {
				fontSize = value;
				ResetCachedCaption();
				updateFont();
			}
		}
		/******************************************************************/
		/// <summary>
		/// Read/write access to the "text align" property.
		/// </summary>
		/******************************************************************/
		public aedJustifications TextAlign {
			get { return textAlign; }
			set { textAlign = value; ResetCachedCaption(); RenderState = true; }
		}
		/******************************************************************/
		/// <summary>
		/// Read/write access to the "text bold" property.
		/// </summary>
		/******************************************************************/
		public bool TextBold {
			get { return textBold; }
			set { textBold = value; updateFont(); ResetCachedCaption(); }
		}
		/******************************************************************/
		/// <summary>
		/// Read/write access to the "text color" property.
		/// </summary>
		/******************************************************************/
		public aedColor TextColor {
			get { return textColor; }
			set { textColor = value; ResetCachedCaption(); RenderState = true; }
		}
		/******************************************************************/
		/// <summary>
		/// Read/write access to the "text underline" property.
		/// </summary>
		/******************************************************************/
		public bool TextUnderline {
			get { return textUnderline; }
			set { textUnderline = value; updateFont(); ResetCachedCaption(); }
		}
		/******************************************************************/
		/// <summary>
		/// Read/write access to the "word wrap" property.
		/// </summary>
		/******************************************************************/
		public bool WordWrap {
			get { return wordWrap; }
			set { wordWrap = value; ResetCachedCaption(); RenderState = true; }
		}

		/******************************************************************/
		/// <summary>
		/// Default constructor for the class.
		/// </summary>
		/******************************************************************/
		public aedStaticText() {
			isStatic = true;
			canFocus = false;
			fontSize = theme.DefaultFontSize;
			textColor = theme.DefaultTextColor;
		}

		/******************************************************************/
		/// <summary>
		/// Get the max character position that fits into the width specified.
		/// Useful for word-wrapping monospaced fonts.
		/// </summary>
		/******************************************************************/
		protected int getPositionAtPixel(int x, int y) {
			// Returns the length of the shortest leading substring wider than x pixels. For
			// example, with 10-pixel characters and x = 50, the 6-character prefix is the first to
			// exceed 50, so the result is 6. Newlines count as spaces, matching the single-line
			// render.
			if (x <= 0) return 0;
			string renderedCaption = Caption.Replace('\n', ' ');
			for (int i = 1; i <= renderedCaption.Length; i++) {
				short w = 0, h = 0;
				font.GetTextSize(renderedCaption.Substring(0, i), ref w, ref h);
				if (w > x)
					return i;
			}
			// If the whole caption fits, the result is its full length. An x of zero or less gives
			// 0, which ends the wrap loop.
			return renderedCaption.Length;
		}
		/******************************************************************/
		/// <summary>
		/// Load a new font instance.
		/// </summary>
		/******************************************************************/
		protected void updateFont() {
			// Bold and underline combine as flags, so both set gives Bold | Underline.
			aedFontStyles fontStyle = textBold ? aedFontStyles.Bold : aedFontStyles.Normal;
			if (textUnderline)
				fontStyle = fontStyle | aedFontStyles.Underline;
			font = aedApplication.RequestFont(theme.DefaultFontName, fontSize, fontStyle);
			RenderState = true;
		}

		/******************************************************************/
		/// <summary>
		/// Get the height of the rendered image in pixels.  This method
		/// is useful for determining if word-wrapping is necessary.
		/// </summary>
		/******************************************************************/
		public short GetRenderedHeight() {
			// Without word wrap this returns 0, since only the wrap loop in Render adds to
			// wordWrappedHeight.
			if (wordWrap && wordWrappedHeight == 0)
				RenderAll();
			return wordWrappedHeight;
		}

		public void ResetCachedCaption() {
			// Only raises a flag. The old surface is freed on the next Render.
			captionChanged = true;
		}

		/******************************************************************/
		/// <summary>
		/// Called when the window needs to be rendered to surface.
		/// </summary>
		/******************************************************************/
		public override void Render() {
			if (cachedLabelText != IntPtr.Zero) {
				// A stale cache is freed and the code falls through to rebuild it. Otherwise the
				// cache is blitted with the current alpha and the method returns.
				if (captionChanged == true) {
					Sdl.SDL_FreeSurface(cachedLabelText);
					cachedLabelText = IntPtr.Zero;
					captionChanged = false;
				}
				else {
					Sdl.SDL_Rect cacheRect = Utils.GetRectFromSurface(cachedLabelText);
					Sdl.SDL_SetAlpha(cachedLabelText, (int)aedSurfaceFlags.AlphaBlending, this.AlphaValue);
					// The same rect serves as source and destination because the cache has the
					// widget's size and sits at its origin.
					DrawLibs.BlitRGBA(cachedLabelText, ref cacheRect, sdlSurface, ref cacheRect);
					return;
				}
			}

			// The height is reset so that it reflects only this pass.
			wordWrappedHeight = 0;
			aedRect renderArea = (aedRect)Utils.GetRectFromSurface(sdlSurfaceObject);
			// An empty caption or a render area of 4 pixels or less draws nothing and leaves no
			// cache, so the next Render tries again.
			if (Utils.StringIsNullOrEmpty(Caption) || renderArea.Width <= 4 || renderArea.Height <= 4) return;

			aedColor renderColor = isEnabled ? textColor : theme.DisabledTextColor;
			renderColor = renderColor.Clone();
			renderColor.Alpha = AlphaValue;

			// Render to the view surface
			IntPtr renderedText = font.RenderText(aedRenderType.Blended, Caption.Replace('\n', ' '), renderColor);
			if (renderedText == IntPtr.Zero) {
				aedApplication.Log.LogMessage(aedLogMessageType.Error, "aedStaticText can't render font! -- " + SdlTtf.TTF_GetError());
				return;
			}

			// The whole caption is rendered as one long strip. srcSubRegion is a widget-wide
			// window onto it that the wrap loop slides along.
			Sdl.SDL_Rect src = Utils.GetRectFromSurface(renderedText);
			Sdl.SDL_Rect srcSubRegion = new Sdl.SDL_Rect(0, 0, renderArea.Width, src.h);
			Sdl.SDL_Rect dest = new Sdl.SDL_Rect(0, 0, srcSubRegion.w, srcSubRegion.h);

			cachedLabelText = DrawLibs.CreateSurface(0, getMyPosition().Width, getMyPosition().Height);
			short tw = 0;
			short th = 0;
			font.GetTextSize(Caption.Replace('\n', ' '), ref tw, ref th);

			Sdl.SDL_SetAlpha(renderedText, (int)aedSurfaceFlags.AlphaBlending, this.AlphaValue);
			if (!wordWrap) {
				if (textAlign == aedJustifications.Right) {
					// Example: with dest.w = 200 and tw = 120, right alignment gives x = 80 and
					// centering gives x = 100 − 60 = 40.
					dest.x += Utils.GetShort(dest.w - tw);
				} else if (textAlign == aedJustifications.Center) {
					dest.x += Utils.GetShort((dest.w / 2) - (tw / 2));
				}
				DrawLibs.BlitRGBA(renderedText, ref srcSubRegion, cachedLabelText, ref dest);
			} else {
				// index is the caption position where the current line starts, and spacepos is
				// where it ends.
				int index = 0, spacepos = 0, curline = 1;
				while (spacepos < Caption.Length) {
					// This narrows the window so it never reaches past the end of the rendered
					// strip.
					if (srcSubRegion.x + srcSubRegion.w > src.w)
						srcSubRegion.w = Utils.GetShort(src.w - srcSubRegion.x);
					// Stops once the next line would pass the bottom of the render area.
					if (dest.y + dest.h > renderArea.Bottom)
						break;		// don't draw beyond the surface area
					// The window's right edge is a pixel offset from the start of the caption, so
					// the returned count includes the first character that overflows. The space
					// search below trims that character back off.
					spacepos = getPositionAtPixel(srcSubRegion.x + srcSubRegion.w, srcSubRegion.y);
					if (spacepos < 1)
						break;
					string temp = Caption.Substring(index, spacepos - index);

					aedApplication.Log.LogMessage(aedLogMessageType.Debug, "WordWrap -- Temp is: " + temp);

					// Is there a carriage return?
					if (temp.IndexOf('\n') >= 0) {
						aedApplication.Log.LogMessage(aedLogMessageType.Debug, "Carriage return detected at position " + temp.IndexOf('\n'));
						// The line is cut just after the newline, and the next line starts after
						// it.
						temp = temp.Substring(0, temp.IndexOf('\n') + 1);
						spacepos = index + temp.Length;
					}

					// Find last space character in this substring, go back to it
					font.GetTextSize(temp.Replace('\n', ' '), ref tw, ref th);
					// An over-wide chunk is cut back to its last space, and the line keeps that
					// space. A chunk with no space past its first character is drawn as it is.
					if (tw > renderArea.Width) {
						for (int i = temp.Length - 1; i > 0; i--) {
							if (temp[i] == ' ') {
								spacepos = index + i + 1;
								temp = temp.Substring(0, i + 1);
								font.GetTextSize(temp.Replace('\n', ' '), ref tw, ref th);
								break;
							}
						}
					}

					aedApplication.Log.LogMessage(aedLogMessageType.Debug,
						"aedStaticText word wrapping caption: '" + Caption + "', line " + curline + " will be '" + temp + "' ");
					// The window is sized to the measured line width, so the next line starts
					// exactly where this one ended in the strip. This relies on the summed glyph
					// advances matching the rendered pixels.
					srcSubRegion.w = tw;
					dest.w = tw;

					// setup rendering offset
					if (textAlign == aedJustifications.Right) {
						// Each wrapped line is aligned on its own within the render area.
						dest.x = Utils.GetShort(renderArea.X + (renderArea.Width - dest.w));
					} else if (textAlign == aedJustifications.Center) {
						dest.x = Utils.GetShort(renderArea.X + ((renderArea.Width - dest.w) / 2));
					}
					DrawLibs.BlitRGBA(renderedText, ref srcSubRegion, cachedLabelText, ref dest);

					// setup next srcSubRegion and dest
					srcSubRegion.x = Utils.GetShort(srcSubRegion.x + srcSubRegion.w);
					srcSubRegion.w = renderArea.Width;
					dest.x = renderArea.X;
					dest.y = Utils.GetShort(dest.y + dest.h);
					index = spacepos;
					// The height grows by one font height per line, so three lines of a 16-pixel
					// font give 48.
					wordWrappedHeight += th;
					curline++;
				}
			}

			// The full strip is freed once the cache holds the drawn lines. The cache is then
			// copied onto the widget surface.
			Sdl.SDL_FreeSurface(renderedText);
			dest = Utils.GetRectFromSurface(cachedLabelText);
			DrawLibs.BlitRGBA(cachedLabelText, ref dest, sdlSurface, ref dest);
		}

		protected override void Dispose(bool isDisposing) {
			// The cache is freed here and its pointer cleared, so no later Render reblits it.
			this.ResetCachedCaption();
			if (cachedLabelText != IntPtr.Zero) {
				Sdl.SDL_FreeSurface(cachedLabelText);
				cachedLabelText = IntPtr.Zero;
			}
			base.Dispose(isDisposing);
		}
	}
}
