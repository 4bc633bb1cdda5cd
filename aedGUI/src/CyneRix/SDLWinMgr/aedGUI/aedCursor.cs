using System;
using System.IO;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// A mouse cursor drawn from an image in place of the system's (see aedApplication.CustomCursor).
	/// </summary>
	public class aedCursor : IDisposable
	{
		private aedImage image;

		public aedCursor( string imageFile )
		{
			IntPtr loaded = SdlImage.IMG_Load( Utils.GetAbsoluteFilePath( imageFile ) );

			if ( loaded == IntPtr.Zero )
			{
				throw new FileNotFoundException( "Can't load cursor image " + imageFile );
			}

			// The conversion keeps the image's alpha for blitting. It makes a copy, so the loaded
			// surface is freed.
			image = new aedImage( Sdl.SDL_DisplayFormatAlpha( loaded ) );
			Sdl.SDL_FreeSurface( loaded );
			// This hides the system cursor; Dispose shows it again.
			Sdl.SDL_ShowCursor( Sdl.SDL_DISABLE );
		}

		/// <summary>
		/// Draws the cursor on the screen at the mouse position.
		/// </summary>
		public void Render()
		{
			int x, y;
			Sdl.SDL_GetMouseState( out x, out y );

			Sdl.SDL_Rect src = Utils.GetRectFromSurface( image.Surface );
			// The image's top-left corner sits at the mouse position.
			Sdl.SDL_Rect dest = new Sdl.SDL_Rect( (short)x, (short)y, src.w, src.h );
			Sdl.SDL_BlitSurface( image.Surface, ref src, Sdl.SDL_GetVideoSurface(), ref dest );
		}

		public void Dispose()
		{
			image.Dispose();
			Sdl.SDL_ShowCursor( Sdl.SDL_ENABLE );
		}
	}
}
