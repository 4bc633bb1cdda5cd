using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// A check box with a caption; a click toggles it.
	/// </summary>
	public class aedCheckBox : aedWidget
	{
		private const short boxSize = 13;
		private bool isChecked;

		public aedCheckBox()
		{
			canFocus = true;
		}

		/// <summary>
		/// Is the box checked?
		/// </summary>
		public bool Checked
		{
			get { return isChecked; }
			set
			{
				isChecked = value;
				RenderState = true;
			}
		}

		public override void WM_LButtonDown( short x, short y )
		{
			base.WM_LButtonDown( x, y );

			Checked = !Checked;
			RaiseEvent( aedEvents.StateChanged, this, null );
		}

		/// <summary>
		/// Draws the box (its border lit while ActiveBorder is set), the check mark and the caption.
		/// </summary>
		public override void Render()
		{
			// The 13-pixel box is centered vertically, e.g. a height of 21 puts its top at 4.
			short top = Utils.GetShort( ( Position.Height - boxSize ) / 2 );
			Sdl.SDL_Rect box = new Sdl.SDL_Rect( 1, top, boxSize, boxSize );

			aedColor fill = aedColor.White.Clone();
			fill.Alpha = AlphaValue;
			Sdl.SDL_FillRect( sdlSurface, ref box, fill.GetSDLInt( sdlSurface ) );

			DrawLibs.SurfaceLock( sdlSurface );
			DrawLibs.DrawRect( sdlSurface, 1, top, boxSize, top + boxSize - 1, getDefaultBorderColor() );

			if ( isChecked )
			{
				aedColor mark = theme.SelectedTextColor.Clone();
				mark.Alpha = AlphaValue;
				// The check mark is two lines inside the box, down from (3, top+6) to (6, top+10)
				// and up to (11, top+2).
				DrawLibs.DrawLine( sdlSurface, 3, top + 6, 6, top + 10, mark );
				DrawLibs.DrawLine( sdlSurface, 6, top + 10, 11, top + 2, mark );
			}

			DrawLibs.SurfaceUnlock( sdlSurface );

			if ( !Utils.StringIsNullOrEmpty( Caption ) )
			{
				aedColor color = ( IsEnabled ? theme.DefaultTextColor : theme.DisabledTextColor ).Clone();
				color.Alpha = AlphaValue;
				// The caption starts at x 20, clear of the box, which spans x 1 to 13.
				font.RenderText( aedRenderType.Blended, sdlSurface, 20, Utils.GetShort( ( Position.Height - font.Height ) / 2 ), Caption, color, null );
			}
		}
	}
}
