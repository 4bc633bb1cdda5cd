using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	
	/// <summary>
	/// Progress bar widget
	/// </summary>
	public class aedProgressBar : aedWidget
	{
		/// <summary>
		/// Always kept within 0..100 by PercentValue.
		/// </summary>
		byte percentValue = 0;
		/// <summary>
		/// Get/Set the current progress value in percent terms.
		/// </summary>
		/// <value>The progress value in percent.</value>
		public byte PercentValue
		{
			get { return percentValue; }
			set
			{ 
				// Assigning the current value again does not trigger a redraw. Values above 100
				// are stored as 100; for example, 150 gives 100.
				if (value != percentValue)
				{ 
					if (value < 0)
					{ percentValue = 0; }
					else if (value > 100)
					{ percentValue = 100; }
					else
					{ percentValue = value; }
					RenderState = true;
				} 
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Constructor.
		/// </summary>
		//--------------------------------------------------//
		public aedProgressBar ()
		{
			canFocus = false;
			Border = aedBorderTypes.Round;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Object rendering method.
		/// </summary>
		//--------------------------------------------------//
		public override void Render ()
		{
			// get and alter rectangle
			Sdl.SDL_Rect src = Utils.GetRectFromSurface (sdlSurfaceObject);
			// Four pixels are inset on each side, so the surface must be more than 8 px in each
			// direction. Anything smaller draws no bar.
			if (src.w <= 8 || src.h <= 8)
			{ return; }
			src.x += 4;
			src.y += 4;
			src.w -= 8;
			src.h -= 8;
			
			// render the colorbar
			int colorbarx = 0;
			int colorbarw;
			// Solid mode builds one strip as wide as the inner area. Block mode builds a single
			// block-sized tile that is blitted once per block.
			if (!theme.ProgressBarSolid)
			{ colorbarw = Constants.ProgressBarBlockSize; }
			else
			{ colorbarw = src.w; }
			
			// create render surface
			IntPtr colorbar = DrawLibs.CreateSurface ((uint)colorbarx, colorbarw, src.h);
			// Covers the whole temporary surface and serves as the blit source in solid mode.
			Sdl.SDL_Rect colorbarSrc = Utils.GetRectFromSurface (colorbar);
			
			// create gradient surface
			if (theme.ProgressBarSolid)
			{
				// solid colorbar
				src.w = Utils.GetShort (Math.Round (src.w * percentValue / 100d));
				
				// top gradient
				Sdl.SDL_Rect gradientRect = new Sdl.SDL_Rect (0,
				                                     0,
				                                     src.w,
				                                     Utils.GetShort (src.h / 4));
				// The top quarter shades top to bottom and the rest shades back again. For
				// example, an inner height of 20 gives 5 rows and then 15 rows.
				DrawLibs.VerticalGradient (colorbar, gradientRect, theme.ColorGradientTop, theme.ColorGradientBottom, AlphaValue);
				
				// bottom gradient
				gradientRect = new Sdl.SDL_Rect (0,
				                        Utils.GetShort (src.h / 4),
				                        src.w,
				                        Utils.GetShort (src.h - gradientRect.h));
				DrawLibs.VerticalGradient (colorbar, gradientRect, theme.ColorGradientBottom, theme.ColorGradientTop, AlphaValue);
				
				// blit to the control
				Sdl.SDL_BlitSurface (colorbar,
				                     ref colorbarSrc,
				                     sdlSurface,
				                     ref src);
			} else
			{
				// blocked colorbar
				
				// render the "colorbar"
				Sdl.SDL_Rect gradientRect = new Sdl.SDL_Rect (0,
				                                     0,
				                                     colorbarSrc.w,
				                                     Utils.GetShort (src.h / 4));
				DrawLibs.VerticalGradient (colorbar, gradientRect, theme.ColorGradientTop, theme.ColorGradientBottom, AlphaValue);
				
				// bottom gradient
				gradientRect = new Sdl.SDL_Rect (0,
				                        Utils.GetShort (src.h / 4),
				                        colorbarSrc.w,
				                        Utils.GetShort (src.h - gradientRect.h));
				DrawLibs.VerticalGradient (colorbar, gradientRect, theme.ColorGradientBottom, theme.ColorGradientTop, AlphaValue);
				
				// determine number of "blocks" to draw
				// then start blitting from the colorbar texture.
				src.w = Utils.GetShort (Math.Round (src.w * percentValue / 100d));
				// Only whole blocks are counted here, each taking ProgressBarBlockWithPaddingSize
				// pixels of the filled width. The leftover width is drawn below as a partial
				// block.
				short blocks = Utils.GetShort (src.w / Constants.ProgressBarBlockWithPaddingSize);	// this creates the obvious "sliver" of white space
				// Here copySrc is the destination on the control and copyDest is the source area
				// in the tile. It starts one pitch left of src.x so that adding one pitch later
				// lands on the first free slot, even when blocks is 0.
				Sdl.SDL_Rect copySrc = new Sdl.SDL_Rect (Utils.GetShort (src.x - Constants.ProgressBarBlockWithPaddingSize), src.y, Constants.ProgressBarBlockSize, src.h);
				Sdl.SDL_Rect copyDest = new Sdl.SDL_Rect (0, 0, copySrc.w, copySrc.h);
			
				// start drawing the "blocks"
				short count;
				for (count = 0; count < blocks; count++)
				{
					copySrc.x = Utils.GetShort (src.x + (count * Constants.ProgressBarBlockWithPaddingSize));
					Sdl.SDL_BlitSurface (colorbar, ref copyDest, sdlSurface, ref copySrc);
				}
			
				// is there a remainder of blocks to draw?
				short rem = Utils.GetShort (src.w % Constants.ProgressBarBlockWithPaddingSize);
				// The tile is clipped to the leftover width and placed one pitch after the last
				// whole block.
				if (rem > 0)
				{
					copyDest.w = rem;
					copySrc.x += Constants.ProgressBarBlockWithPaddingSize;
					Sdl.SDL_BlitSurface (colorbar, ref copyDest, sdlSurface, ref copySrc);
				}	
			}
			
			// The tile is rebuilt and freed on every render.
			Sdl.SDL_FreeSurface (colorbar);
		}
	}
}
