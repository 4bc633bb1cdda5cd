using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// A push button with a caption, or an arrow button.
	/// </summary>
	public class aedButton : aedWidget
	{
		private aedButtonTypes buttonType;
		private byte fontSize;

		public aedButton()
			: this( aedButtonTypes.Round )
		{
		}

		public aedButton( aedButtonTypes type )
		{
			canFocus = true;
			buttonType = type;
			// Only Square gets a squared border; Round and every arrow type get a round one.
			Border = ( type == aedButtonTypes.Square ? aedBorderTypes.Squared : aedBorderTypes.Round );
		}

		/// <summary>
		/// The kind of button: round, square or one of the arrows.
		/// </summary>
		public aedButtonTypes ButtonType
		{
			get { return buttonType; }
		}

		/// <summary>
		/// The point size of the caption's font.
		/// </summary>
		public byte FontSize
		{
			get { return fontSize; }
			set
			{
				fontSize = value;
				font = aedApplication.RequestFont( theme.DefaultFontName, value );
				RenderState = true;
			}
		}

		/// <summary>
		/// Draws the gradient of the button's state (normal, mouse over, pushed), then its caption or arrow.
		/// </summary>
		public override void Render()
		{
			Sdl.SDL_Rect rect = Utils.GetRectFromSurface( sdlSurfaceObject );

			aedColor top = theme.ColorButtonNormal1;
			aedColor bottom = theme.ColorButtonNormal2;

			// Pushed wins over mouse-over, so a held button keeps its pushed colors while the
			// pointer stays on it.
			if ( isLPressed )
			{
				top = theme.ColorButtonPushed1;
				bottom = theme.ColorButtonPushed2;
			}
			else if ( IsMouseOver() )
			{
				top = theme.ColorButtonOver1;
				bottom = theme.ColorButtonOver2;
			}

			DrawLibs.VerticalGradient( sdlSurface, rect, top, bottom, AlphaValue );

			// Cloned so that setting Alpha does not change the theme's shared color.
			aedColor color = ( IsEnabled ? theme.DefaultTextColor : theme.DisabledTextColor ).Clone();
			color.Alpha = AlphaValue;

			if ( buttonType != aedButtonTypes.Round && buttonType != aedButtonTypes.Square )
			{
				// The arrow is half the shorter side, e.g. a 40x20 button gives an arrow of size
				// 10.
				int size = Math.Min( rect.w, rect.h ) / 2;

				DrawLibs.SurfaceLock( sdlSurface );
				DrawLibs.DrawArrow( sdlSurface, Utils.GetArrowTypeFromButtonType( buttonType ), rect.w / 2, rect.h / 2, size, color, true, color );
				DrawLibs.SurfaceUnlock( sdlSurface );
				return;
			}

			// A round or square button with no caption shows only its gradient.
			if ( Utils.StringIsNullOrEmpty( Caption ) ) { return; }

			short w = 0, h = 0;
			font.GetTextSize( Caption, ref w, ref h );
			// Centered caption, e.g. a 100-pixel rect with 40-pixel text starts at x 30.
			font.RenderText( aedRenderType.Blended, sdlSurface, Utils.GetShort( ( rect.w - w ) / 2 ), Utils.GetShort( ( rect.h - h ) / 2 ), Caption, color, null );
		}
	}
}
