/*
 * Represents a mutable RGBA color with byte channels, plus a few shared named instances, and
 * converts to an SDL pixel value for a given surface and to SDL_Color.
 */
using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// An RGBA color, with the named colors that themes refer to.
	/// </summary>
	public class aedColor
	{
		/// <summary>
		/// These instances are shared and their fields are public, so code that changes a channel,
		/// as the widgets do with Alpha, clones them first.
		/// </summary>
		public static readonly aedColor Black = new aedColor( 0, 0, 0, 255 );
		public static readonly aedColor White = new aedColor( 255, 255, 255, 255 );
		public static readonly aedColor Gray = new aedColor( 128, 128, 128, 255 );
		public static readonly aedColor Red = new aedColor( 255, 0, 0, 255 );
		public static readonly aedColor Green = new aedColor( 0, 255, 0, 255 );
		public static readonly aedColor Blue = new aedColor( 0, 0, 255, 255 );
		public static readonly aedColor Yellow = new aedColor( 255, 255, 0, 255 );
		public static readonly aedColor Transparent = new aedColor( 0, 0, 0, 0 );

		public byte RedValue;
		public byte GreenValue;
		public byte BlueValue;
		public byte Alpha;

		/// <summary>
		/// Opaque black.
		/// </summary>
		public aedColor()
			: this( 0, 0, 0, 255 )
		{
		}

		public aedColor( byte r, byte g, byte b, byte a )
		{
			SetAllColors( r, g, b, a );
		}

		public void SetAllColors( byte r, byte g, byte b, byte a )
		{
			RedValue = r;
			GreenValue = g;
			BlueValue = b;
			Alpha = a;
		}

		public aedColor Clone()
		{
			return new aedColor( RedValue, GreenValue, BlueValue, Alpha );
		}

		/// <summary>
		/// The pixel value of this color in the given surface's format.
		/// </summary>
		public int GetSDLInt( IntPtr surface )
		{
			// Maps through the surface's pixel format, so the same color can give different ints
			// on different surfaces.
			return Sdl.SDL_MapRGBA( Utils.GetSurfaceObjectFromPointer( surface ).format, RedValue, GreenValue, BlueValue, Alpha );
		}

		public override string ToString()
		{
			return String.Format( "R={0} G={1} B={2} A={3}", RedValue, GreenValue, BlueValue, Alpha );
		}

		public static implicit operator Sdl.SDL_Color( aedColor color )
		{
			// A null color converts to black, and the alpha channel is dropped because the
			// SDL_Color is built from three channels here.
			if ( color == null ) { return new Sdl.SDL_Color( 0, 0, 0 ); }

			return new Sdl.SDL_Color( color.RedValue, color.GreenValue, color.BlueValue );
		}
	}
}
