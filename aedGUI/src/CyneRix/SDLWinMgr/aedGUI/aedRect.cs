/*
 * Holds a rectangle as four shorts, converts to and from SDL_Rect, and answers hit tests against
 * its right and bottom edges.
 */
using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// A rectangle in screen or client coordinates.
	/// </summary>
	public class aedRect
	{
		/// <summary>
		/// The shared "no rectangle" instance (compared by reference).
		/// </summary>
		public static readonly aedRect Empty = new aedRect();

		public short X;
		public short Y;
		public short Width;
		public short Height;

		public aedRect()
		{
		}

		public aedRect( short x, short y, short w, short h )
		{
			X = x;
			Y = y;
			Width = w;
			Height = h;
		}

		public aedRect( Sdl.SDL_Rect rect )
			: this( rect.x, rect.y, rect.w, rect.h )
		{
		}

		public short Right
		{
			get { return Utils.GetShort( X + Width ); }
		}

		public short Bottom
		{
			get { return Utils.GetShort( Y + Height ); }
		}

		public bool IsPointIn( short x, short y )
		{
			// The right and bottom edges are exclusive. With X = 10 and Width = 5, x from 10 to 14
			// is inside and 15 is not.
			return x >= X && x < Right && y >= Y && y < Bottom;
		}

		public aedRect Clone()
		{
			// Returns a new object with the same fields, so writing to the copy's public fields
			// leaves this one, and the shared Empty, untouched.
			return new aedRect( X, Y, Width, Height );
		}

		public Sdl.SDL_Rect GetSDLRect()
		{
			return new Sdl.SDL_Rect( X, Y, Width, Height );
		}

		public override string ToString()
		{
			return String.Format( "[{0},{1} {2}x{3}]", X, Y, Width, Height );
		}

		public static explicit operator aedRect( Sdl.SDL_Rect rect )
		{
			return new aedRect( rect );
		}
	}
}
