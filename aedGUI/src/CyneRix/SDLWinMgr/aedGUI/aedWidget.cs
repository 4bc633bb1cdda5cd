using System;
using System.Collections.Generic;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Base class for all widgets.
	/// </summary>
	public class aedWidget : aedObject, IDisposable
	{
		/// <summary>
		/// Only this widget's own flag. IsEnabled also requires every ancestor to be enabled.
		/// </summary>
		protected bool		isEnabled = true;		///< is this control enabled/working
		protected bool		isVisible = true;		///< is this control visible?
		protected bool		isStatic = false;		///< does this control recieve events (or eligable for focus)

		/// <summary>
		/// Starts true so the first RenderAll draws the widget.
		/// </summary>
		protected bool		reRender = true;		///< does this control need rendering?

		protected bool		canFocus = false;		///< can this widget have focus? (basically, we only want editboxes to...)

		protected string	caption = String.Empty;	///< the caption of this widget

		protected bool		hasActiveBorder = false;

		protected bool		isLPressed = false;
		protected bool		isRPressed = false;

		protected aedBorderTypes	border;				///< border type

		/// <summary>
		/// Zero means "not created yet". RenderAll creates the surface at the current size, and
		/// SetSize frees it so the next render rebuilds it.
		/// </summary>
		protected IntPtr			sdlSurface = IntPtr.Zero;
		protected Sdl.SDL_Surface	sdlSurfaceObject;	///< The SDL (sub)surface

		protected aedColor			bgColor;		///< background color for this widget
		protected byte				alphaValue = 255;

		protected aedFont			font;			///< The font used for rendering text

		protected aedTheme			theme;

		/// <summary>
		/// X, Y, Width and Height may hold the Constants sentinels. getMyPosition resolves them
		/// against the parent.
		/// </summary>
		protected aedRect			position;		///< The on screen position of this widget - right now it tells where the widget is in relation to its owner...
		protected aedRect			pixelPosition;	///< The pixel position of this widget - this usually never changes
		protected aedRect			positionOffset;	///< Where to offset a render within now...

		private object				userdata = null;	///< object that can point to anything else...

		/// <summary>
		/// aedRect.Empty means the screen rectangle must be recomputed.
		/// </summary>
		protected aedRect			cachedPosition = aedRect.Empty;

		private aedWidget					parent;
		private string						id = String.Empty;	///< The optional ID for a widget...
		private List<aedWidget>				children;			///< child widgets of this widget

		/// <summary>
		/// -1 means no tab stop. TabStop requires 0 or more, and 0 is the index tabbing wraps to.
		/// </summary>
		public int		TabIndex = -1;							///< The Tab Stop Index of this widget in relation to its siblings...

		public string	ToolTipText = String.Empty;				///< The text to display in the tooltip window...

		
		#region public parameters

		/// <summary>
		/// Does this widget have an active border?
		/// </summary>
		public bool ActiveBorder
		{
			get { return hasActiveBorder; }
			set { hasActiveBorder = value; }
		}

		/// <summary>
		/// The alpha value for the widge.
		/// </summary>
		/// <remarks>
		/// This sets the value and propogates it down to children nodes.
		/// </remarks>
		public virtual byte AlphaValue
		{
			get { return alphaValue; }
			set
			{
				// The value is pushed down to every descendant, overwriting their own alpha. The
				// subtree is then marked for redraw.
				this.alphaValue = value;
				this.RenderState = true;

				for ( int i = 0; i < children.Count; i++ )
				{
					children[i].AlphaValue = value;
				}
			}
		}

		/// <summary>
		/// The background color of this widget.
		/// </summary>
		public aedColor BGColor
		{
			get { return bgColor; }
			// Does not mark the widget dirty. The new color shows at the next redraw.
			set { this.bgColor = value; }
		}

		/// <summary>
		/// The border type of this widget.
		/// </summary>
		public aedBorderTypes Border
		{
			get { return border; }
			set
			{
				// Redraws only on an actual change.
				if ( border != value )
				{
					border = value;
					RenderState = true;
				}
			}
		}

		/// <summary>
		/// Can this widget take input focus?
		/// </summary>
		public bool CanFocus
		{
			get { return canFocus && IsEnabled; }
		}

		/// <summary>
		/// The caption for this widget.
		/// </summary>
		public virtual string Caption
		{
			get
			{
				// A "$$" prefix makes the rest a language caption index, e.g. "$$12" shows
				// aedApplication.GetLanguageCaption(12). The stored text keeps the prefix and is
				// resolved on every read.
				if ( caption.StartsWith( "$$" ) )
				{
					return aedApplication.GetLanguageCaption( Utils.GetInt( caption.Substring( 2 ) ) );
				}

				return caption;
			}
			set
			{
				caption = value;
				RenderState = true;
			}
		}

		/// <summary>
		/// This Widget's children...
		/// </summary>
		public List<aedWidget> Children
		{
			get { return children; }
		}

		/// <summary>
		///  the font used by this widget (usually just this window, unless specified)
		/// </summary>
		public aedFont Font
		{
			get { return font; }
			set
			{
				font = value;
				RenderState = true;
			}
		}

		/// <summary>
		/// Does this widget have input focus?
		/// </summary>
		public bool HasFocus
		{
			get { return ( aedApplication.FocusWidget == this ); }
		}

		/// <summary>
		/// The optional, unique ID of this widget.
		/// </summary>
		public virtual string ID
		{
			get { return id; }
			set
			{
				// Null or empty is ignored, and the current ID is kept.
				if ( String.IsNullOrEmpty( value ) ) { return; }

				// Uniqueness is checked only against widgets reachable from RootWidget, so widgets
				// not yet attached are not compared.
				if ( aedApplication.RootWidget.FindWidget( value ) == null )
				{
					id = value;
				}
				else
				{
					throw new ArgumentException( "Widget ID already exists: " + value );
				}
			}
		}

		/// <summary>
		/// Is this widget enabled?
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				// Walks up every ancestor on each read.
				if ( this.Parent != null )
				{
					return ( isEnabled && this.Parent.IsEnabled );
				}
				else
				{
					return isEnabled;
				}
			}
			set
			{
				isEnabled = value;
				RenderState = true;
			}
		}

		/// <summary>
		/// Is this widget known to be pressed by the left mouse button...
		/// </summary>
		public bool IsLPressed
		{
			get { return isLPressed; }
		}

		/// <summary>
		/// Is this widget known to be pressed by the right mouse button...
		/// </summary>
		public bool IsRPressed
		{
			get { return isRPressed; }
		}

		/// <summary>
		/// Is this widget static? Static widgets don't recieve events and take input focus...
		/// </summary>
		public bool IsStatic
		{
			get { return isStatic; }
			set { this.isStatic = value; }
		}

		/// <summary>
		/// Are we visible?
		/// </summary>
		public bool IsVisible
		{
			get { return isVisible; }
		}

		/// <summary>
		/// This Widget's parent...
		/// </summary>
		public aedWidget Parent
		{
			get { return parent; }
		}

		/// <summary>
		/// The position on the screen of this widget...
		/// </summary>
		public aedRect Position
		{
			get { return this.getMyPosition(); }
		}

		/// <summary>
		/// The position offset of this widget...
		/// </summary>
		public aedRect PositionOffset
		{
			get { return positionOffset; }
		}

		/// <summary>
		/// True if this widget needs to be rendered...
		/// </summary>
		public bool RenderState
		{
			get { return reRender; }
			set
			{
				// Setting true cascades to all descendants. Setting false clears only this widget.
				reRender = value;
				if ( value ) { MakeAllDirty(); }
			}
		}

		/// <summary>
		/// Does this widget accept a tab stop?
		/// </summary>
		public bool TabStop
		{
			get { return ( IsEnabled && isVisible && TabIndex >= 0 ); }
		}

		/// <summary>
		/// The theme to be applied to this widget
		/// </summary>
		public virtual aedTheme Theme
		{
			get { return theme; }
			set
			{
				theme = value;
				// Backgrounds with alpha 0, such as those AddWidget makes transparent, stay as
				// they are. Any other background is replaced by the theme's.
				if ( bgColor.Alpha != 0 )
				{
					bgColor = theme.ColorDefaultWidgetBackground;
				}
				
				this.RenderState = true;

				for ( int i = 0 ; i < children.Count; i++ )
				{
					children[i].Theme = theme;
				}
			}
		}

		/// <summary>
		/// Convenience object to associate with this widget.
		/// </summary>
		public object UserData
		{
			get { return userdata; }
			set { this.userdata = value; }
		}
		#endregion

		#region constructors and initialization

		/// <summary>
		/// The default constructor.
		/// </summary>
		public aedWidget()
		{
			// Ordinary widgets need an initialised application and a root widget. They share the
			// root's theme and font objects.
			if ( !aedApplication.InitDone )
			{
				throw new Exception( "aedApplication not initialized." );
			}

			if ( aedApplication.RootWidget == null )
			{
				throw new Exception( "aedApplication root widget not set!" );
			}
			
			// setup defaults from root window...
			theme = aedApplication.RootWidget.Theme;
			font = aedApplication.RootWidget.Font;
			bgColor = theme.ColorDefaultWidgetBackground;

			// now setup data point...
			init();
		}

		/// <summary>
		/// Create "root widget" with screen resolution...
		/// </summary>
		/// <param name="screenWidth"></param>
		/// <param name="screenHeight"></param>
		public aedWidget( short screenWidth, short screenHeight )
			: this ( screenWidth, screenHeight, true )
		{
		}

		/// <summary>
		/// Create "root widget" with screen resolution... Not really meant to be used durring run time...
		/// </summary>
		/// <param name="screenWidth"></param>
		/// <param name="screenHeight"></param>
		public aedWidget( short screenWidth, short screenHeight, bool takeOverScreen )
		{
			if ( !aedApplication.InitDone )
			{
				throw new Exception( "aedApplication not initialized." );
			}

			// now setup data point...
			init();

			// setup application root...
			aedApplication.RootWidget = this;

			// Set on the field, bypassing the ID setter and its RootWidget lookup.
			id = "DesktopRoot";

			SetPos( 0, 0 );
			SetSize( screenWidth, screenHeight );
			
			// setup defaults from root window...
			theme = aedApplication.GetDefaultTheme();
			bgColor = theme.ColorDefaultWidgetBackground;

			string fn = theme.DefaultFontName;

			if ( String.IsNullOrEmpty( fn ) )
			{
				fn = aedApplication.DefaultFontName;
			}

			font = aedApplication.RequestFont( fn, theme.DefaultFontSize );

			// setup tooltips...
			createToolTipObject();

			aedApplication.Log.LogMessage( aedLogMessageType.Debug, "Root widget created - rez: " + screenWidth + "x" + screenHeight );
		}

		
		/// <summary>
		/// Common initalization code for various constructors...
		/// </summary>
		private void init()
		{
			position = new aedRect();
			pixelPosition = new aedRect();
			positionOffset = new aedRect();

			// where all our children live...
			children = new List<aedWidget>();
		}
		#endregion

		#region public function implementations

		/// <summary>
		/// Create this widget with the given info, and add it to a parent...
		/// </summary>
		/// <param name="pos">Passing null to position will put this widget at 0,0 with a width of 0 and height of 0.</param>
		public virtual void Create( aedWidget thisParent, aedRect pos, string caption )
		{
			// A null pos gives a 0,0 widget of size 0x0.
			Caption = caption;

			// Now deal with the SDL stuff...

			// first, set the boundaries...
			if ( pos == null )
			{
				this.SetPos( 0, 0 );
				this.SetSize( 0, 0 );
			}
			else
			{
				this.SetPos( pos.X, pos.Y );
				this.SetSize( pos.Width, pos.Height );
			}

			// take care of the widget stuff (after the boundaries, which a parent such as a tab container may set)...
			if ( thisParent != null )
			{
				thisParent.AddWidget( this );
			}
		}

		/// <summary>
		/// Set to visible...
		/// </summary>
		public virtual void Show()
		{
			this.isVisible = true;

			// show children...
			for ( int i = 0; i < children.Count; i++ )
			{
				// ugly kludge to avoid unintentional children menus...
				if ( !( children[i] is aedMenu ) ) { children[i].Show(); }
			}

			this.RenderState = true;
		}

		/// <summary>
		/// Hide this widget.
		/// </summary>
		public void Hide()
		{
			// Hiding does not free surfaces. Marking the parent dirty also redraws the siblings,
			// which covers the hidden area.
			this.isVisible = false;

			// hide all children...
			for ( int i = 0; i < children.Count; i++ )
			{
				children[i].Hide();
			}

			// render parent so *this* doesn't "stay" when other skins draw...
			if ( Parent != null )
			{
				Parent.RenderState = true;
			}
		}

		/// <summary>
		/// Moves this widget to the top of its children (known as z-order in win2k)
		/// </summary>
		public void BringToTop()
		{
			// Removing and re-adding moves this widget to the end of its parent's list. It then
			// renders last and is hit-tested first.
			if ( parent == null ) { return; }

			aedWidget p = parent;

			p.RemoveWidget( this );
			// Re-adding applies AddWidget's rules again, including the transparent background for
			// some widget types.
			p.AddWidget( this );

			// do it up...
			p.BringToTop();	 
		}

		/// <summary>
		/// Set the (client) widget's position
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void SetPos( short x, short y )
		{
			// A move keeps the surface because its size is unchanged. Descendants are reset too,
			// since their screen positions derive from this one.
			this.ResetCachedPosition( false );

			this.position.X = x;
			this.position.Y = y;
		}

		/// <summary>
		/// Sets this widget's size
		/// </summary>
		/// <param name="w"></param>
		/// <param name="h"></param>
		public void SetSize( short w, short h )
		{
			// A resize frees this surface and those of all descendants.
			this.ResetCachedPosition( true );

			this.position.Width = w;
			this.position.Height = h;
		}

		/// <summary>
		/// Free the cached position, causing it to be recalculated at the next render/paint/whatever...
		/// </summary>
		public void ResetCachedPosition( bool freeSurfaces )
		{
			this.cachedPosition = aedRect.Empty;

			if ( freeSurfaces && this.sdlSurface != IntPtr.Zero )
			{
				Sdl.SDL_FreeSurface( this.sdlSurface );
				this.sdlSurface = IntPtr.Zero;
			}

			for ( int i = 0; i < children.Count; i++ )
			{
				children[i].ResetCachedPosition( freeSurfaces );
			}

			this.RenderState = true;
		}

		/// <summary>
		/// Convert a client to screen position
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		private short clientXToScreen( short x )
		{
			// no parent, means we have a frame buffer...
			if ( parent == null ) { return 0; }

			// Example: parent at screen x 100 with offset 5, client x 10, gives screen x 115. The
			// root always sits at 0.
			return Utils.GetShort( parent.GetScreenPosition().X + x + parent.PositionOffset.X );
		}

		/// <summary>
		/// Convert a client to screen position
		/// </summary>
		/// <param name="y"></param>
		/// <returns></returns>
		private short clientYToScreen( short y )
		{
			// no parent, means we have a frame buffer...
			if ( parent == null ) { return 0; }

			return Utils.GetShort( parent.GetScreenPosition().Y + y + parent.PositionOffset.Y );
		}

		/// <summary>
		/// Get the on-screen position of this widget...
		/// </summary>
		/// <returns></returns>
		public aedRect GetScreenPosition()
		{
			return this.getMyPosition();
		}

		/// <summary>
		/// Handles calculating the screen's position for a single widget...
		/// </summary>
		/// <returns></returns>
		protected aedRect getMyPosition()
		{
			if ( cachedPosition != aedRect.Empty ) { return this.cachedPosition; }

			aedRect pos = position.Clone();

			// get the location on parent client...
			pos.X = clientXToScreen( position.X );
			pos.Y = clientYToScreen( position.Y );

			// now... for laffs, see if position is -2... if it's 
			// negative 2, we need to CENTER this widget...
			if ( parent != null )
			{
				aedRect ppos = parent.GetScreenPosition();

				// Example: parent at x 100, width 200, child width 50, centred gives 100 + (100 -
				// 25) = 175. Odd widths round down.
				if ( position.X == Constants.WidgetCenterParent ) // Center...
				{
					pos.X = Utils.GetShort( ppos.X + (ppos.Width / 2 - pos.Width / 2) );
				}
				else if ( position.X == Constants.WidgetAnchorParentOtherEdge ) // Right aligned...
				{
					pos.X = Utils.GetShort( ppos.Right - pos.Width );
				}

				if ( position.Y == Constants.WidgetCenterParent ) // Center...
				{
					pos.Y = Utils.GetShort( ppos.Y + (ppos.Height / 2 - pos.Height / 2) );
				}
				else if ( position.Y == Constants.WidgetAnchorParentOtherEdge ) // Bottom aligned...
				{
					pos.Y = Utils.GetShort( ppos.Bottom - pos.Height ); 
				}
				
				// and finally... size checks...
				if ( pos.Width == Constants.WidgetTakeOverParentSize ) { pos.Width = ppos.Width; }
				if ( pos.Height == Constants.WidgetTakeOverParentSize ) { pos.Height = ppos.Height; }
			}

			this.cachedPosition = pos;

			return pos;
		}

		/// <summary>
		/// Draw this widget to its surface and blit it to the screen.
		/// </summary>
		public virtual void Render()
		{
			// implemented in derived classes...
		}

		/// <summary>
		/// Render everything!
		/// </summary>
		public void RenderAll()
		{
			RenderAll( Sdl.SDL_GetVideoSurface() );
		}

		/// <summary>
		/// Draw this widget to its surface and blit it to the screen.
		/// </summary>
		/// <param name="screen">The screen to render to...</param>
		public void RenderAll( IntPtr screen )
		{
			// A hidden widget skips its whole subtree.
			if ( !isVisible ) { return; }

			if ( screen == IntPtr.Zero )
			{
				aedApplication.Log.LogMessage( aedLogMessageType.Error, "Screen pointer is zero" );
				return;
			}

			aedApplication.Log.LogMessage( aedLogMessageType.Debug, "Rendering control '" + ID + "' " );

			// avoid unnecessary re-blits within WM_paints...
			bool renderedKids = false;

			// The position is taken before the surface is made, because the surface gets this
			// width and height.
			Sdl.SDL_Rect rect = this.getMyPosition().GetSDLRect();

			//... so, isn't the first thing we have to do is reserve some space for this element...
			if ( this.sdlSurface == IntPtr.Zero )
			{   
				this.sdlSurface = DrawLibs.CreateSurface( 0, rect.w, rect.h );

				this.sdlSurfaceObject = Utils.GetSurfaceObjectFromPointer( this.sdlSurface );
			}

			if ( rect.h < 0 )
			{
				aedApplication.Log.LogMessage( aedLogMessageType.Error, "Widget '" + this.ToString() + "', ID: '" + ID + "' has an invalid height of " + rect.h + "! " );
				aedApplication.Log.LogMessage( aedLogMessageType.Error, "--> this thing's parent is " + parent.ID );
				return;
			}

			// now just render to rootFrameBuffer...
			if ( reRender )
			{
				Sdl.SDL_Rect def = Utils.GetRectFromSurface( this.sdlSurfaceObject );
				
				// Order matters: background, then client content, then border, so the border is
				// painted over the content.
				this.drawBackground( );

				// render client area (and children)...
				this.Render( );

				this.drawBorder( );

				// When the parent is not redrawing anyway, the parent chain first repaints this
				// screen area. Our blit then lands on fresh pixels.
				if ( parent != null && !parent.RenderState )
				{
					parent.WM_Paint( screen, rect.x, rect.y, rect.w, rect.h );
				}

				Sdl.SDL_BlitSurface( sdlSurface, ref def, screen, ref rect );

				renderedKids = true;
			}

			// render all of the children...
			for ( int i = 0; i < children.Count; i++ )
			{
				// This widget's blit covered its children, so each must draw again.
				if ( renderedKids ) { children[i].RenderState = true; }
				
				children[i].RenderAll( screen );
			}

			reRender = false; // dirty fix for bug 2935687
		}

		/// <summary>
		/// Draws this widget's border.
		/// </summary>
		protected void drawBorder()
		{
			if ( Border == aedBorderTypes.None ) { return; }

			Sdl.SDL_Rect rect = Utils.GetRectFromSurface( sdlSurfaceObject );

			aedColor color = getDefaultBorderColor();

			// The surface stays locked for the whole run of pixel writes.
			DrawLibs.SurfaceLock( sdlSurface );
			
			// A round border is two pixels wide. The outer line uses the border color, and the
			// inner line is a white highlight at the widget's alpha.
			if ( this.Border == aedBorderTypes.Round )
			{
				// the outer rim of the border...
				DrawLibs.DrawPixel( sdlSurface, 2, 2, color );
				DrawLibs.DrawPixel( sdlSurface, rect.w - 2, 2, color );
				DrawLibs.DrawPixel( sdlSurface, 2, rect.h - 2, color );
				DrawLibs.DrawPixel( sdlSurface, rect.w - 2, rect.h - 2, color );
				// side 1
				DrawLibs.DrawLine( sdlSurface, 3, 1, rect.w - 3, 1, color );
				// side 2
				DrawLibs.DrawLine( sdlSurface, 1, 3, 1, rect.h - 3, color );
				// side 3
				DrawLibs.DrawLine( sdlSurface, rect.w - 1, 3, rect.w - 1, rect.h - 3, color );
				// side 4
				DrawLibs.DrawLine( sdlSurface, 3, rect.h - 1, rect.w - 3, rect.h - 1, color );

				// The "hilight" top side...
				color = aedColor.White.Clone();
				color.Alpha = Utils.ProcessAlpha( AlphaValue, 255 );

				// the inner rim of the border...
				DrawLibs.DrawPixel( sdlSurface, 2, 1, color );
				DrawLibs.DrawPixel( sdlSurface, 1, 2, color );
				
				// side 1
				DrawLibs.DrawLine( sdlSurface, 3, 0, rect.w - 3, 0, color );
				// side 2
				DrawLibs.DrawLine( sdlSurface, 0, 3, 0, rect.h - 3, color );
				// side 3
				DrawLibs.DrawLine( sdlSurface, rect.w - 2, 3, rect.w - 2, rect.h - 3, color );
				// side 4
				DrawLibs.DrawLine( sdlSurface, 3, rect.h - 2, rect.w - 3, rect.h - 2, color );
			}
			else if ( this.Border == aedBorderTypes.Squared )
			{
				DrawLibs.DrawRect( sdlSurface, 0, 0, rect.w - 1, rect.h - 1, color );
			}

			DrawLibs.SurfaceUnlock( sdlSurface );
		}
		
		/// <summary>
		/// Performs various background drawing routines...
		/// </summary>
		protected void drawBackground()
		{
			Sdl.SDL_Rect def = Utils.GetRectFromSurface( sdlSurfaceObject );

			if ( this.Border == aedBorderTypes.Round )
			{
				// A round border insets the fill by 2 pixels per side, e.g. 100x30 fills 96x26 at
				// 2,2. The corners outside the frame are not filled.
				def.x = 2; def.y = 2;
				def.w -= 4; def.h -= 4;
			}
			
			aedColor color = bgColor.Clone();

			// dialog boxes keep their own alpha...
			if ( !( this is aedDialogBox ) )
			{
				// process the alpha values...
				color.Alpha = Utils.ProcessAlpha( color.Alpha, AlphaValue );
			}

			Sdl.SDL_FillRect( sdlSurface, ref def, color.GetSDLInt( sdlSurface ) );
		}

		/// <summary>
		/// Returns the *default* border color for this widget, 
		/// subclasses should override this to do something different...
		/// </summary>
		/// <returns>The default widget border color</returns>
		protected aedColor getDefaultBorderColor()
		{
			// messy logic here: this accounts for checkboxes illuminating borders when in "Active" mode,
			// rather then when it has input focus... if it has input focus, it'll just have a thin
			// border, like buttons...
			bool hasFocus = ( this.IsEnabled && this.HasFocus );

			if ( this is aedCheckBox ) { hasFocus = this.ActiveBorder; }

			aedColor color = ( hasFocus ? theme.EnabledWidgetColor : theme.DisabledTextColor ).Clone();

			color.Alpha = Utils.ProcessAlpha( color.Alpha, AlphaValue );

			return color;
		}

		/// <summary>
		/// Is the mouse cursor over this widget?
		/// </summary>
		/// <returns>True if the mouse is over this widget.</returns>
		public virtual bool IsMouseOver()
		{
			if ( !isVisible || !this.IsEnabled ) { return false; }
			// get the updated mouse position...

			Sdl.SDL_PumpEvents();
			int x, y;

			Sdl.SDL_GetMouseState( out x, out y );

			return ( this.getMyPosition().IsPointIn( (short)x, (short)y ) );
		}

		/// <summary>
		/// Marks all of the children widgets as dirty...
		/// </summary>
		public void MakeAllDirty()
		{
			reRender = true;

			// A null reference ends the walk, leaving the remaining children unmarked. It is
			// logged, not thrown.
			try
			{
				for ( int i = 0; i < children.Count; i++ )
				{
					children[i].MakeAllDirty();
				}
			}
			catch ( NullReferenceException )
			{
				aedApplication.Log.LogMessage( aedLogMessageType.Error, "Caught null reference exception" +
															" when making children of '" + this.ID + "' dirty." );
			}
		}


		/// <summary>
		/// Update this widget and all of its children for time changes...
		/// </summary>
		/// <param name="msdelta"></param>
		public void UpdateAllChildren( uint msdelta )
		{
			// Pre-order: this widget updates before its children.
			WM_Update( msdelta );

			for ( int i = 0; i < children.Count; i++ )
			{
				children[i].UpdateAllChildren( msdelta );
			}
		}

		/// <summary>
		/// Does a recursive search for the widget with the specified ID...
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public aedWidget FindWidget( string id )
		{
			// An empty id matches the first widget with no ID, which is this one when its own ID
			// is unset.
			if ( id == this.ID ) { return this; }

			// attempt an iterative approach instead, to avoid stack overflows...
			try
			{
				// Depth-first with an explicit stack. The last child and its subtree are searched
				// first, and the first match is returned.
				Stack<aedWidget> theStack = new Stack<aedWidget>();
				aedWidget cur;

				// push the children...
				for ( int i = 0; i < children.Count; i++ )
				{
					theStack.Push( children[i] );
				}

				// now a little iterative pushing...
				while ( theStack.Count > 0 )
				{
					// get the item...
					cur = theStack.Pop();

					// match?
					if ( cur.ID == id ) { return cur; }

					// push cur's children...
					for ( int i = 0; i < cur.Children.Count; i++ )
					{
						theStack.Push( cur.Children[i] );
					}
				}
			}
			catch ( NullReferenceException )
			{
				// A null reference anywhere in the tree reads as "not found".
				return null;
			}

			// non-match...
			return null;
		}

		/// <summary>
		/// Searchs for a widget of the given ID..
		/// </summary>
		/// <param name="pointer"></param>
		/// <returns></returns>
		public aedWidget FindWidget( aedWidget pointer )
		{
			if ( pointer == null ) { return null; }

			// Looks up by ID, so the result may be another widget sharing that ID, or this one
			// when the ID is empty.
			return FindWidget( pointer.ID );
		}

		/// <summary>
		/// Adds the specified widget to our list of child objects...
		/// </summary>
		/// <returns>True if the widget has successfully been added to the the container, else False</returns>
		public virtual bool AddWidget( aedWidget win )
		{
			// Rejects null, self and repeats. A widget is not removed from an earlier parent's
			// list.
			if ( win == null || win == this || children.Contains( win ) ) { return false; }

			children.Add( win );
			win.parent = this;

			// these widgets get a transparent background, so that the parent's
			// background shows through instead of a second background color...
			if ( win is aedStaticText || 
				 win is aedCheckBox || 
				 win is aedRadioButtonGroup || 
				 win is aedRadioButton || 
				 win is aedStaticImage || 
				 win is aedAnimatedImage || 
				 win is aedTabContainer )
			{
				// Applied on every add, overriding any BGColor set beforehand.
				win.BGColor = aedColor.Transparent;
			}            
			

			win.RenderState = true;

			return true;
		}

		/// <summary>
		/// Removes the specified widget from our list of child items...
		/// </summary>
		/// <returns>True if the widget has successfully been removed from the container, else False</returns>
		public virtual bool RemoveWidget( aedWidget win )
		{
			if ( children.Contains( win ) )
			{
				// Nothing is disposed or marked dirty. The caller owns the removed widget.
				children.Remove( win );
				win.parent = null;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Does a recursive search for an active child at [x, y].
		/// </summary>
		/// <param name="x">The x coordinate of the point at which to search for children.</param>
		/// <param name="y">The y coordinate of the point at which to search for children.</param>
		/// <returns>Child widget at the point [x, y], the requested widget, or null for not found.</returns>
		public aedWidget FindChildAtCoord( short x, short y )
		{
			// find the children's kids, "hmm...", you think, "he, he."
			for( int i = children.Count - 1 ; i >= 0 ; i-- )
			{
				if ( children.Count < i ) { return null; }
				// visibility test...
				if ( children[i].IsVisible )
				{
					aedWidget me = children[i].FindChildAtCoord( x, y );

					// if we found something, exit quickly...
					if ( me != null && !me.isStatic && me.IsEnabled ) { return me; }
				}
			}

			// if we didn't find a child at coord, let's test us...
			// right now, it doesn't matter if we're enabled or not...
			if ( IsVisible && this.getMyPosition().IsPointIn( x, y ) )
			{
				// Returned even when static or disabled. The caller one level up filters it.
				return this;
			}

			return null;
		}

		/// <summary>
		/// Update the (optimally marked as dirty) parent...
		/// </summary>
		/// <param name="screen"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="w"></param>
		/// <param name="h"></param>
		public void WM_Paint( IntPtr screen, short x, short y, short w, short h )
		{
			// Do parent first...
			if ( parent != null )
			{
				// The root paints first, then each descendant blits over it.
				parent.WM_Paint( screen, x, y, w, h );
			}

			if ( sdlSurface == IntPtr.Zero ) { return; }

			// define SRC rectangle...
			Sdl.SDL_Rect src = new Sdl.SDL_Rect( x, y, w, h );
			Sdl.SDL_Rect dest = new Sdl.SDL_Rect( x, y, w, h );

			// offset the SRC (need to correct for world coords...)
			src.x -= getMyPosition().X;
			src.y -= getMyPosition().Y;

			// draw HWND's sdl image data to rect on screen...
			// do blit...
			aedApplication.Log.LogMessage( aedLogMessageType.Debug, "WM_Paint Widget '" + ID + "' blitting rect " + 
					src.ToString() + " to screen at pos " + dest.ToString() );

			Sdl.SDL_BlitSurface( sdlSurface, ref src, screen, ref dest );
		}

		/// <summary>
		/// Left mouse button down event: to be overridden in needed subclasses...
		/// </summary>
		public virtual void WM_LButtonDown( short x, short y )
		{
			isLPressed = true;
		}

		/// <summary>
		/// Left mouse button up event: to be overridden in needed subclasses...
		/// </summary>
		public virtual void WM_LButtonUp( short x, short y )
		{
			isLPressed = false;
		}

		/// <summary>
		/// Right mouse button down event: to be overridden in needed subclasses...
		/// </summary>
		public void WM_RButtonDown( short x, short y )
		{
			isRPressed = true;
		}

		/// <summary>
		/// Right mouse button up event: to be overridden in needed subclasses...
		/// </summary>
		public void WM_RButtonUp( short x, short y )
		{
			isRPressed = false;
		}

		/// <summary>
		/// Changes the client size the of controls...
		/// </summary>
		/// <param name="w"></param>
		/// <param name="h"></param>
		public virtual void WM_SizeChanged( short w, short h )
		{
			// The root stores one less in each dimension, e.g. 800x600 becomes 799x599. Children
			// receive the original w and h.
			short resx = Utils.GetShort( w - 1 );
			short resy = Utils.GetShort( h - 1 );

			// set new sizes...
			if ( parent == null ) { SetSize( resx, resy ); }

			// tell everyone about the new resolution...
			aedRect rez = new aedRect( 0, 0, resx, resy );
			RaiseEvent( aedEvents.ScreenResolutionChanged, this, new aedEventArgs( rez ) );

			// send to kids...
			for ( int i = 0; i < children.Count; i++ )
			{
				children[i].WM_SizeChanged( w, h );
			}
		}

		/// <summary>
		/// A key down event...
		/// </summary>
		/// <param name="evt"></param>
		public virtual int WM_KeyDown( aedKeyEvent evt )
		{
			if ( evt.KeyCode == (int)Sdl.SDLK_TAB )
			{
				// Tries the next tab stop among this widget's children, then climbs the parents.
				// FocusWidget must not be null here.
				if ( !tabFocusChildren() )
				{
					TabFocusParent( aedApplication.FocusWidget.TabIndex );
				}
			}

			return evt.KeyCode;
		}

		/// <summary>
		/// Called by the framework to update the DELTA time...
		/// </summary>
		/// <param name="msdelta">The number of milliseconds since the last event was processed...</param>
		public virtual void WM_Update( uint msdelta )
		{

		}

		/// <summary>
		/// Got (input) focus event...
		/// </summary>
		public virtual void WM_GotFocus()
		{
			// nothing much to do here, since (in theory) our custom rendering function
			// is in charge of doing the *render*...(so there is no need to render everything all the time..
		}

		/// <summary>
		/// Lost (input) focus event...
		/// </summary>
		public virtual void WM_LostFocus()
		{
		}

		/// <summary>
		/// Sent when the mouse has entered the same-client coordinates of a widget while holding down no buttons...
		/// </summary>
		public virtual void WM_MouseEnter()
		{
			ShowToolTip();
		}

		/// <summary>
		/// Sent when the mouse has left the same-client coordinates of a widget while holding down no buttons...
		/// </summary>
		public virtual void WM_MouseLeave()
		{
			aedApplication.ToolTipWindow.Hide();
		}

		/// <summary>
		/// Sent when there is a mouse motion event...
		/// </summary>
		public virtual void WM_MouseMove( short x, short y, short dx, short dy )
		{
		}

		/// <summary>
		/// Attempts to focus this item with a tab key...
		/// </summary>
		/// <returns></returns>
		public bool TabFocus()
		{
			if ( !TabStop ) { return false; }

			aedApplication.FocusWidget = this;

			return true;
		}

		/// <summary>
		/// Tabs through this widget's children
		/// </summary>
		/// <returns></returns>
		private bool tabFocusChildren()
		{
			int nextChildIndex = getNextChildIndex( children, aedApplication.FocusWidget.TabIndex );

			if ( nextChildIndex >= 0 )
			{
				if ( children[nextChildIndex].TabFocus() )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the nextish tab index of the sibblings of a widget
		/// </summary>
		/// <param name="siblings"></param>
		/// <returns></returns>
		private int getNextChildIndex( List<aedWidget> siblings, int currentIndex )
		{
			// Returns a list position, not a TabIndex. The choice is the sibling at currentIndex +
			// 1, else the one at 0, else -1. Example: current 3 with stops 0..3 wraps to 0. With
			// duplicate indexes, the last in the list wins.
			if ( siblings == null || siblings.Count == 0 ) { return -1; }

			int firstTabStop	= -1;
			int nextTabStop		= -1;

			for ( int i = 0; i < siblings.Count; i++ )
			{
				if ( siblings[i].TabStop )
				{
					if ( siblings[i].TabIndex == 0 )
					{
						firstTabStop = i;
					}
					else if ( siblings[i].TabIndex == currentIndex + 1 )
					{
							nextTabStop = i;
					}
				}
			}

			// we want firstTabStop ALWAYS, because of the effect of it wrapping back to the beginning
			// of an indexed siblings list...
			if ( nextTabStop > -1 )
			{
				return nextTabStop;
			}
			else
			{
				return firstTabStop;
			}
		}
		
		/// <summary>
		/// Tabs through this widget's parents
		/// </summary>
		public void TabFocusParent()
		{
			TabFocusParent( -1 );
		}

		/// <summary>
		/// Tabs through the nextish parent... This method will not wrap, unless it hits the root thingy...
		/// </summary>
		public void TabFocusParent( int currentChildIndex )
		{
			if ( parent != null )
			{
				int nextChildIndex = getNextChildIndex( parent.Children, currentChildIndex );

				if ( nextChildIndex >= 0 )
				{
					if ( parent.Children[nextChildIndex].TabFocus() )
					{
						return;
					}
				}

				// No stop at this level, so the search climbs. At the root, tabFocusChildren wraps
				// to its first stop.
				parent.TabFocusParent();
			}
			else
			{
				tabFocusChildren();
			}
		}
		#endregion

		#region protected functions

		/// <summary>
		/// Creates the tooltip object...
		/// </summary>
		private void createToolTipObject()
		{
			// One tooltip window is shared application-wide and rebuilt with each root widget. It
			// is static, so hit-testing passes over it.
			aedApplication.ToolTipWindow = new aedWindow();
			aedApplication.ToolTipWindow.Create( aedApplication.RootWidget, new aedRect( 0, 0, 150, 100 ), "", 0 );

			aedApplication.ToolTipWindow.BGColor = aedColor.Yellow;
			aedApplication.ToolTipWindow.AlphaValue = 180;
			aedApplication.ToolTipWindow.ID = "TOOLTIP";
			aedApplication.ToolTipWindow.IsStatic = true;

			aedApplication.ToolTipWindow.Hide();
		}

		/// <summary>
		/// Moves a tooltip over this widget if it has a tooltip string; 
		/// in future rev, we should make it shrink-wrap the text, as well
		/// as give some control as the maximum width and whatnot that 
		/// it can deal with...
		/// </summary>
		public void ShowToolTip()
		{
			// No text means no tooltip, and the window keeps its last state.
			if ( Utils.StringIsNullOrEmpty( ToolTipText ) ) { return; }

			aedApplication.ToolTipWindow.SetPos( 0, 0 );
			// Full screen height first, so the word-wrapped label can lay out before the window is
			// shrunk.
			aedApplication.ToolTipWindow.SetSize( 150, aedApplication.RootWidget.Position.Height );

			aedWidget tip = aedApplication.ToolTipWindow.FindWidget( "toolTipCaptionLabel" );

			if ( tip != null )
			{
				// The old label must leave the tree before the new one takes the same ID, or the
				// ID setter throws.
				aedApplication.ToolTipWindow.RemoveWidget( tip );
				tip.Dispose();
			}

			aedStaticText txt = new aedStaticText();
			txt.WordWrap = true;
			txt.Create( aedApplication.ToolTipWindow, new aedRect( 5, 5, 140, aedApplication.RootWidget.Position.Height ), ToolTipText );
			txt.ID = "toolTipCaptionLabel";

			// A 5-pixel margin top and bottom, e.g. text 40 high gives a 150x50 window.
			aedApplication.ToolTipWindow.SetSize( 150, Utils.GetShort( txt.GetRenderedHeight() + 10 ) );

			int x = 0, y = 0;

			Sdl.SDL_GetMouseState( out x, out y );


			// try to prevent the window from being "off screen"... 
			if ( x + 150 > aedApplication.RootWidget.Position.Width ) { x -= 150; }

			if ( y + ( aedApplication.ToolTipWindow.Position.Height ) > aedApplication.RootWidget.Position.Height ) { y -= aedApplication.ToolTipWindow.Position.Height; }

			aedApplication.ToolTipWindow.SetPos( Utils.GetShort( x ), Utils.GetShort( y ) );

			aedApplication.ToolTipWindow.Show();

			// Frontmost, so it draws over other widgets and is hit-tested first.
			aedApplication.ToolTipWindow.BringToTop();
		}
		#endregion

		#region Dispose code
		protected override void Dispose( bool isDisposing )
		{
			// Theme and font are shared with other widgets. Only the references are dropped.
			font	= null;
			theme	= null;

			// Each child's Dispose removes it from this list through RemoveWidget. That is what
			// ends this loop.
			while ( children.Count > 0 )
			{
				children[0].Dispose();
			}

			// make sure we set the focus to null if it's us...
			if ( aedApplication.FocusWidget == this )
			{
				aedApplication.FocusWidget = null;
			}

			if ( parent != null )
			{
				parent.RemoveWidget( this );
			}

			if ( this.sdlSurface != IntPtr.Zero )
			{
				// Surfaces are freed here as well as on resize. Zero means none was created.
				Sdl.SDL_FreeSurface( sdlSurface );
			}

			base.Dispose( isDisposing );
		}
		#endregion
	}
}
