/*
 * Implements a drop-down chooser. Items are stored as caption and value pairs and mirrored as menu
 * items in a private menu; one click adds that menu as a child below the box, and a second click
 * removes it. Picking an item sets the caption, closes the menu and raises ValueChanged with the
 * item's value.
 */
using System;
using System.Collections.Generic;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// A combo box: a click drops a menu of its items, and the item picked becomes its caption.
	/// </summary>
	public class aedComboBox : aedWidget
	{
		private List<aedComboBoxItem> items = new List<aedComboBoxItem>();
		private aedMenu dropMenu;

		public aedComboBox()
		{
			canFocus = true;
			Border = aedBorderTypes.Round;

			dropMenu = new aedMenu();
			dropMenu.FixedWidth = true;
		}

		/// <summary>
		/// Adds an item with its caption and the value it stands for.
		/// </summary>
		public void AddItem( string caption, object value )
		{
			aedComboBoxItem item;
			item.Description = caption;
			item.Data = value;
			items.Add( item );

			aedMenuItem mi = new aedMenuItem();
			// Ids count from 1 in the order items are added; a box with the id 'size' gets
			// 'size_item1'.
			mi.ID = ID + "_item" + items.Count;
			mi.Caption = caption;
			mi.MouseLeftButtonDown += new aedEventHandler( itemPicked );
			dropMenu.SetSize( Position.Width, 0 );
			dropMenu.AddItem( mi );
		}

		public override void WM_LButtonDown( short x, short y )
		{
			base.WM_LButtonDown( x, y );

			// The menu's parent shows whether it is open, so no separate flag is kept.
			if ( dropMenu.Parent == this )
			{
				closeMenu();
				return;
			}

			AddWidget( dropMenu );
			dropMenu.SetPos( 0, Position.Height );
			dropMenu.Show();
			BringToTop();
		}

		private void itemPicked( object sender, aedEventArgs e )
		{
			aedMenuItem mi = (aedMenuItem)sender;

			for ( int i = 0; i < items.Count; i++ )
			{
				// Items are matched by caption, so when captions repeat, the first matching item's
				// value is reported.
				if ( items[i].Description == mi.Caption )
				{
					Caption = mi.Caption;
					closeMenu();
					RaiseEvent( aedEvents.ValueChanged, this, new aedEventArgs( items[i].Data ) );
					return;
				}
			}
		}

		private void closeMenu()
		{
			dropMenu.Hide();
			RemoveWidget( dropMenu );
			RenderState = true;
		}

		/// <summary>
		/// Draws the caption and the drop arrow.
		/// </summary>
		public override void Render()
		{
			Sdl.SDL_Rect rect = Utils.GetRectFromSurface( sdlSurfaceObject );
			aedColor color = ( IsEnabled ? theme.DefaultTextColor : theme.DisabledTextColor ).Clone();
			color.Alpha = AlphaValue;

			if ( !Utils.StringIsNullOrEmpty( Caption ) )
			{
				font.RenderText( aedRenderType.Blended, sdlSurface, 6, Utils.GetShort( ( rect.h - font.Height ) / 2 ), Caption, color, null );
			}

			DrawLibs.SurfaceLock( sdlSurface );
			DrawLibs.DrawArrow( sdlSurface, aedArrowTypes.ArrowDown, rect.w - 10, rect.h / 2 + 2, 8, color, true, color );
			DrawLibs.SurfaceUnlock( sdlSurface );
		}

		protected override void Dispose( bool isDisposing )
		{
			// The menu is a child only while it is open, so the box disposes it itself; clearing
			// the field makes a second Dispose skip it.
			if ( dropMenu != null )
			{
				dropMenu.Dispose();
				dropMenu = null;
			}

			base.Dispose( isDisposing );
		}
	}
}
