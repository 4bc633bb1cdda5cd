using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// A window: plain, or with a title bar that moves it and a close button.
	/// </summary>
	public class aedWindow : aedWidget
	{
		protected aedStaticText captionLabel;
		protected aedWidget clientArea;

		private int windowFlags;
		private aedButton closeButton;
		private bool isDragging;
		private int blinkUntil;

		public aedWindow()
		{
			canFocus = true;
			Border = aedBorderTypes.Squared;
			bgColor = theme.DefaultWindowBackgroundColor;
		}

		/// <summary>
		/// Creates the window with a combination of aedWindowFlags (0 makes a plain window).
		/// </summary>
		public void Create( aedWidget parent, aedRect pos, string caption, int flags )
		{
			windowFlags = flags;
			base.Create( parent, pos, caption );

			short titleHeight = 0;

			if ( hasWindowFlag( flags, aedWindowFlags.Titlebar ) )
			{
				titleHeight = Constants.TitleBarHeight;

				// children are placed below the title bar...
				positionOffset = new aedRect( 0, titleHeight, 0, 0 );

				captionLabel = new aedStaticText();
				// positionOffset moves children down by titleHeight, so a y of 2 - titleHeight
				// puts the caption back inside the bar, 2 pixels below the window's top. With a
				// title bar 20 high, y is -18.
				captionLabel.Create( this, new aedRect( 5, Utils.GetShort( 2 - titleHeight ), Utils.GetShort( pos.Width - 30 ), 18 ), caption );
				captionLabel.TextColor = theme.WindowTitleTextColor;

				if ( hasWindowFlag( flags, aedWindowFlags.CloseButton ) )
				{
					closeButton = new aedButton( aedButtonTypes.Square );
					closeButton.Create( this, new aedRect( -3, Utils.GetShort( 2 - titleHeight ), 16, 16 ), "x" );
					closeButton.MouseLeftButtonDown += new aedEventHandler( closeClicked );
				}
			}

			clientArea = new aedWidget();
			// The client area fills what is left below the title bar. A plain window has
			// titleHeight 0, so it gets the full height.
			clientArea.Create( this, new aedRect( 0, 0, -1, Utils.GetShort( pos.Height - titleHeight ) ), string.Empty );
			clientArea.BGColor = aedColor.Transparent;
			clientArea.IsStatic = true;
		}

		/// <summary>
		/// Is the flag set in the given combination of aedWindowFlags?
		/// </summary>
		protected bool hasWindowFlag( int flags, aedWindowFlags flag )
		{
			return ( flags & (int)flag ) != 0;
		}

		/// <summary>
		/// Flashes the title bar, e.g. when a click falls outside a modal window.
		/// </summary>
		public void BlinkTitlebar()
		{
			// The title bar shows the highlight colour until TickCount passes this mark, 300 ms
			// from now. RenderState asks for the redraw that starts it.
			blinkUntil = Environment.TickCount + 300;
			RenderState = true;
		}

		private void closeClicked( object sender, aedEventArgs e )
		{
			RaiseEvent( aedEvents.WindowClosed, this, null );
			Hide();
		}

		public override void WM_LButtonDown( short x, short y )
		{
			base.WM_LButtonDown( x, y );

			// y is compared with the window's screen top, so a drag starts only from a press in
			// the top TitleBarHeight pixels. This test does not check the Titlebar flag.
			isDragging = hasWindowFlag( windowFlags, aedWindowFlags.Moveable ) &&
				y < GetScreenPosition().Y + Constants.TitleBarHeight;
		}

		public override void WM_LButtonUp( short x, short y )
		{
			base.WM_LButtonUp( x, y );
			isDragging = false;
		}

		public override void WM_MouseMove( short x, short y, short dx, short dy )
		{
			if ( !isDragging || Parent == null ) { return; }

			aedRect pos = GetScreenPosition();
			aedRect ppos = Parent.GetScreenPosition();

			// SetPos takes a position relative to the parent's client area, so the parent's screen
			// origin and its offset are subtracted before the delta is added. With window Y 120,
			// parent Y 100, parent offset 20 and dy 5, the new y is 5.
			SetPos( Utils.GetShort( pos.X - ppos.X - Parent.PositionOffset.X + dx ), Utils.GetShort( pos.Y - ppos.Y - Parent.PositionOffset.Y + dy ) );
		}

		/// <summary>
		/// Draws the title bar; the window's background and border are drawn by aedWidget.
		/// </summary>
		public override void Render()
		{
			// A plain window has no bar to draw.
			if ( !hasWindowFlag( windowFlags, aedWindowFlags.Titlebar ) ) { return; }

			aedColor color = ( Environment.TickCount < blinkUntil ) ? theme.SelectedTextColor : theme.WindowTitleColor;
			Sdl.SDL_Rect bar = new Sdl.SDL_Rect( 0, 0, Position.Width, Constants.TitleBarHeight );

			Sdl.SDL_FillRect( sdlSurface, ref bar, color.GetSDLInt( sdlSurface ) );
		}

		protected override void Dispose( bool isDisposing )
		{
			if ( closeButton != null )
			{
				// A new delegate for the same target and method compares equal, so this removes
				// the handler added in Create.
				closeButton.MouseLeftButtonDown -= new aedEventHandler( closeClicked );
			}

			base.Dispose( isDisposing );
		}
	}
}
