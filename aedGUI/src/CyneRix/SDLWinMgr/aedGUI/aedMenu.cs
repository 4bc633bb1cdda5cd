using System;
using System.Collections.Generic;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	
	/// <summary>
	/// A vertical popout menu widget.
	/// </summary>
	public class aedMenu : aedWidget
	{
		/// <summary>
		/// Items are kept in display order. highlight is the index of the hovered item, or -1 when
		/// none is hovered.
		/// </summary>
		List<aedMenuItem> items;
		int highlight = -1;
		
		#region Variables
		/// <summary>
		/// If true, keep a fixed width for the menu.
		/// </summary>
		public bool FixedWidth;
		#endregion
		
		//--------------------------------------------------//
		/// <summary>
		/// Constructor
		/// </summary>
		//--------------------------------------------------//
		public aedMenu ()
		{
			canFocus = true;
			Border = aedBorderTypes.Round;
			items = new List<aedMenuItem> ();
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Add a menu item to the menu.
		/// </summary>
		/// <param name='mi'>
		/// Menu item.
		/// </param>
		/// <returns>
		/// The index of the menu item added.
		/// </returns>
		//--------------------------------------------------//
		public uint AddItem (aedMenuItem mi)
		{
			// Add item to the menu
			items.Add (mi);
			
			// resize menu
			SetSize (calculateMenuWidth (), Utils.GetShort (items.Count * (font.Height + 3) + 3));
			
			// Each row is font.Height + 3 high, plus a 3 px top margin. With a height of 14 and 4
			// items the menu is 4 * 17 + 3 = 71.
			return Utils.GetUInt (items.Count - 1);
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Calculates the menu width based off the largest
		/// item in the menu.
		/// </summary>
		/// <returns>
		/// The new menu width.
		/// </returns>
		//--------------------------------------------------//
		short calculateMenuWidth ()
		{
			// if using a fixed width, return the current width
			if (FixedWidth)
			{ return getMyPosition ().Width; }
			
			// For example, a widest caption of 50 gives 50 + 6 = 56, plus 10 for a submenu arrow =
			// 66, plus 12 = 78.
			short newWidth = 0;
			short wT;
			short hT;
			foreach (aedMenuItem mi in items)
			{
				wT = 0;
				hT = 0;
				Font.GetTextSize (mi.Caption, ref wT, ref hT);
				wT += 6;
				
				if (mi.Child != null)
				{ wT += 10; }
				
				if (wT > newWidth)
				{ newWidth = wT; }
			}
			
			newWidth += 12;
			
			return newWidth;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Remove a menu item from the list.
		/// </summary>
		/// <param name='index'>
		/// Index of menu item to remove.
		/// </param>
		//--------------------------------------------------//
		public void RemoveItem (int index)
		{
			if (index < 0 || index >= items.Count)
			{ return; }
			
			// The child menu is not disposed and the size is not recomputed here. ClearItems
			// disposes the children.
			items.RemoveAt (index);
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Clear all menu items from the menu.
		/// </summary>
		//--------------------------------------------------//
		public void ClearItems ()
		{
			// Each submenu is disposed before its item is removed, so clearing also tears down
			// nested menus.
			while (items.Count > 0)
			{
				if (items[0].Child != null)
				{ items[0].Child.Dispose (); }
				
				RemoveItem (0);
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Window message for the mouse moving.
		/// </summary>
		/// <param name='x'>
		/// The x-coordinate of the mouse.
		/// </param>
		/// <param name='y'>
		/// The y-coordinate of the mouse.
		/// </param>
		/// <param name='dx'>
		/// The delta x-coordinate.
		/// </param>
		/// <param name='dy'>
		/// The delta y-coordinate.
		/// </param>
		//--------------------------------------------------//
		public override void WM_MouseMove (short x, short y, short dx, short dy)
		{
			// get the index of the menu item the mouse is currently hovering
			int index = getIndexFromPixel (y);
			
			// if new index, highlight it
			if (index != highlight)
			{
				// unhighlight old and close child menu
				if (highlight >= 0 && highlight < items.Count)
				{
					// Telling the old child that the mouse left makes it hide and detach itself.
					if (items[highlight].Child != null)
					{ items[highlight].Child.WM_MouseLeave (); }
				}
				
				// highlight item
				highlight = index;
				
				// create child of new highlighted index
				if (index > -1 && index < items.Count)
				{
					if (items[index].Child != null)
					{
						short childX = Utils.GetShort (getMyPosition ().Width - 3);
						// The child is placed at the row above the hovered one, relative to this
						// menu's Y, and clamped at 0. With index 2 and a height of 14 it sits at Y
						// + 17.
						short childY = Utils.GetShort ((index - 1) * (font.Height + 3) + getMyPosition ().Y);
						if (childY < 0)
						{ childY = 0; }
						
						// The child is re-added on every hover because its WM_MouseLeave removes
						// it from this menu.
						AddWidget (items[index].Child);
						items[index].Child.SetPos (childX, childY);
						items[index].Child.Show ();
					}
				}
				
				RenderState = true;
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Window message for the mouse cursor leaving the
		/// area.
		/// </summary>
		//--------------------------------------------------//
		public override void WM_MouseLeave ()
		{
			// Inside a combo box the menu stays open while the pointer is over the combo box
			// itself.
			if (Parent != null && (Parent is aedComboBox))
			{
				if (Parent.IsMouseOver ())
				{ return; }
			}
			
			// don't close if mouse is hovering over us, or over child menu
			if (IsMouseOver ())
			{ return; }
			
			// close menu
			highlight = -1;
			// The order is hide, close submenus, detach, then pass the leave up to the parent if
			// the pointer is not over it. This closes the whole chain of open menus.
			Hide ();
			
			// close any child menus
			foreach (aedMenuItem mi in items)
			{
				if (mi.Child != null)
				{ mi.Child.WM_MouseLeave (); }
			}
			
			// if child, refresh parent
			if (Parent != null)
			{
				// Parent is kept in a local so the parent can still be notified after
				// RemoveWidget.
				aedWidget myParent = Parent;
				Parent.RemoveWidget (this);
				if (!myParent.IsMouseOver ())
				{ myParent.WM_MouseLeave (); }
			}
			
			base.WM_MouseLeave ();
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Window message for when the left mouse button has
		/// been pressed.
		/// </summary>
		/// <param name='x'>
		/// The x-coordinate of the mouse.
		/// </param>
		/// <param name='y'>
		/// The y-coordinate of the mouse.
		/// </param>
		//--------------------------------------------------//
		public override void WM_LButtonDown (short x, short y)
		{
			// if there is no child for the menu item, then
			// the messaging system doesn't fire a left button
			// down event because this menu instance is
			// disposed when mouse leaves, thus won't fire
			// an event. So we'll fire the event here.
			if (highlight >= 0 && highlight < items.Count)
			{
				// Only items without a submenu raise the click event.
				if (items[highlight].Child == null)
				{ items[highlight].RaiseEvent (aedEvents.MouseLeftButtonDown,items[highlight], null); }
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Check if mouse is currently hovering over this
		/// object
		/// </summary>
		//--------------------------------------------------//
		public override bool IsMouseOver ()
		{
			// check if mouse is over me or my child
			foreach (aedMenuItem mi in items)
			{		
				if (mi.Child != null)
				{
					if (mi.Child.IsMouseOver ())
					{ return true; }
				}
			}
			// A pointer over any open submenu counts as over this menu, so moving into a submenu
			// does not close its parent.
			return base.IsMouseOver ();
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Widget render method
		/// </summary>
		//--------------------------------------------------//
		public override void Render ()
		{
			if (!isVisible)
			{ return; }
			
			// display menu items
			Sdl.SDL_Rect dest = new Sdl.SDL_Rect (3, 3, 0, 0);
			// The theme colour is cloned so that setting Alpha leaves the theme unchanged.
			aedColor selectedColor = theme.SelectedTextColor.Clone ();
			selectedColor.Alpha = 170;
			
			for (int i = 0; i < items.Count; i++)
			{
				aedColor txtColor = (i == highlight) ? aedColor.White : aedColor.Black;
				IntPtr text = font.RenderText (aedRenderType.Blended, items[i].Caption, txtColor);
				Sdl.SDL_Rect src = Utils.GetRectFromSurface (text);
				
				if (i == highlight)
				{
					// render highlighting
					Sdl.SDL_Rect menuRect = Utils.GetRectFromSurface (sdlSurfaceObject);
					// The highlight bar spans the menu width minus 6 and is as tall as the
					// rendered text.
					IntPtr hilite = DrawLibs.CreateSurface (1, (menuRect.w - 6), src.h);
					Sdl.SDL_Rect hiliteRect = Utils.GetRectFromSurface (hilite);
					
					Sdl.SDL_FillRect (hilite, ref hiliteRect, selectedColor.GetSDLInt (hilite));
					Sdl.SDL_BlitSurface (hilite, ref hiliteRect, sdlSurface, ref dest);
					Sdl.SDL_FreeSurface (hilite);
				}
				
				// render child arrow if applicable
				if (items[i].Child != null)
				{
					short y = Utils.GetShort (dest.y + (src.h / 2));
					
					// The surface is locked for the arrow's direct pixel drawing and unlocked
					// straight after.
					DrawLibs.SurfaceLock (sdlSurface);
					DrawLibs.DrawArrow (sdlSurface,
					                       aedArrowTypes.ArrowRight,
					                       Utils.GetShort (getMyPosition ().Width - 6),
					                       y,
					                       6,
					                       txtColor,
					                       true,
					                       txtColor);
					DrawLibs.SurfaceUnlock (sdlSurface);
				}
				
				// render text and advance
				dest.x += 3;
				Sdl.SDL_BlitSurface (text, ref src, sdlSurface, ref dest);
				dest.x -= 3;
				dest.y += Utils.GetShort (src.h + 3);
				Sdl.SDL_FreeSurface (text);
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Get the index of a menu item at a specific pixel.
		/// </summary>
		/// <param name='y'>
		/// Y-coordinate of the pixel.
		/// </param>
		/// <returns>
		/// The index of the menu item at the pixel.
		/// </returns>
		//--------------------------------------------------//
		int getIndexFromPixel (short y)
		{			
			// With the top at 100 and a font height of 14, y = 124 gives (124 - 100 - 3) / 17 = 1.
			// The result can be negative or not less than Count, so callers range-check it.
			return ((y - GetScreenPosition ().Y - 3) / (font.Height + 3));
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Find a menu item by it's ID.
		/// </summary>
		/// <param name='id'>
		/// Menu item ID.
		/// </param>
		/// <returns>
		/// The menu item, or null of not found.
		/// </returns>
		//--------------------------------------------------//
		public aedMenuItem FindMenuItem (string id)
		{
			foreach (aedMenuItem mi in items)
			{
				// IDs are compared case-insensitively under the current culture. The search is
				// depth-first and the first match wins.
				if (mi.ID.Equals (id, StringComparison.CurrentCultureIgnoreCase))
				{ return mi; }
				
				if (mi.Child != null)
				{
					aedMenuItem item = mi.Child.FindMenuItem (id);
					if (item != null)
					{ return item; }
				}
			}
			return null;
		}
		
		protected override void Dispose (bool isDisposing)
		{
			// ClearItems also disposes every submenu before the base cleanup runs.
			ClearItems ();
			
			base.Dispose (isDisposing);
		}
	}
}
