using System;
using System.Collections.Generic;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	
	/// <summary>
	/// A menu bar widget.
	/// </summary>
	public class aedMenuBar : aedWidget
	{
		List<aedMenu> menuList;
		/// <summary>
		/// active is the index of the open menu, or -1 when none is open. It has to shift down when
		/// an earlier menu is removed.
		/// </summary>
		int active = -1;
		
		/// <summary>
		/// Get/Set the alpha transparency of the menu bar (0-255)
		/// </summary>
		/// <returns>
		/// The alpha transparency.
		/// </returns>
		public override byte AlphaValue
		{
			get { return base.AlphaValue; }
			set
			{
				// The new alpha is copied only to menus attached now. Menus attached later keep
				// their own value.
				alphaValue = value;
				RenderState = true;
				
				// set the same transparency on all menus
				foreach (aedMenu mnu in menuList)
				{
					mnu.AlphaValue = value;
				}
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Constructor.
		/// </summary>
		//--------------------------------------------------//
		public aedMenuBar ()
		{
			canFocus = true;
			menuList = new List<aedMenu> ();
			Border = aedBorderTypes.None;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Attach a menu object to the menu bar.
		/// </summary>
		/// <param name='title'>
		/// Title of the menu displayed in the menu bar.
		/// </param>
		/// <param name='menu'>
		/// Menu object.
		/// </param>
		/// <returns>
		/// The index of the menu object on the menu bar.
		/// </returns>
		//--------------------------------------------------//
		public uint AttachMenu (string title, aedMenu menu)
		{
			// Passing Count appends the menu.
			return AttachMenu (title, menu, menuList.Count);
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Attach a menu object to the menu bar.
		/// </summary>
		/// <param name='title'>
		/// Title of the menu displayed in the menu bar.
		/// </param>
		/// <param name='menu'>
		/// Menu object.
		/// </param>
		/// <param name='pos'>
		/// Position in the menu list to insert the menu.
		/// </param>
		/// <returns>
		/// The index of the menu object on the menu bar.
		/// </returns>
		//--------------------------------------------------//
		public uint AttachMenu (string title, aedMenu menu, int pos)
		{
			menu.Caption = title;
			// An attached menu stays hidden until its title is clicked or hovered.
			menu.Hide ();
			
			int index = pos;
			// An out-of-range pos appends, and the returned index is where the menu actually ended
			// up.
			if (pos < 0 || pos > menuList.Count)
			{
				menuList.Add (menu);
				index = menuList.Count - 1;
			} else
			{
				menuList.Insert (pos, menu);
			}
			RenderState = true;
			
			return (uint)index;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Remove a menu object from the menu bar by it's
		/// index.
		/// </summary>
		/// <remarks>
		/// This is a dangerous call because if anything is
		/// holding a pointer to the menu object being removed
		/// it will cause inconsistent behavior in the
		/// application.
		/// </remarks>
		/// <param name='index'>
		/// Index of the menu object to be removed.
		/// </param>
		//--------------------------------------------------//
		public void DetachMenu (int index)
		{
			if (index < 0 || index >= menuList.Count)
			{ return; }
			// The active menu is closed before removal because closeActiveMenu indexes menuList
			// with active.
			if (index == active)
			{ closeActiveMenu (); }
			else if (index < active)
			{ active--; }
			
			menuList.RemoveAt (index);
			RenderState = true;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Removes a menu object from the menu bar.
		/// </summary>
		/// <param name='menu'>
		/// The menu object to be removed.
		/// </param>
		//--------------------------------------------------//
		public void DetachMenu (aedMenu menu)
		{
			// IndexOf gives -1 for a menu that is not attached. active is then left alone and the
			// failed Remove is logged.
			int index = menuList.IndexOf (menu);
			if (index == active)
			{ closeActiveMenu (); }
			else if (index >= 0 && index < active)
			{ active--; }
			if (!menuList.Remove (menu))
			{ aedApplication.Log.LogMessage (aedLogMessageType.Error, string.Format ("aedMenuBar Tried to detach non-existant menu \"{0}\".", menu.Caption)); }
			RenderState = true;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Window message that is fired when mouse has been
		/// clicked on the object.
		/// </summary>
		/// <param name='x'>
		/// The x-coordinate of the object.
		/// </param>
		/// <param name='y'>
		/// The y-coordinate of the object.
		/// </param>
		//--------------------------------------------------//
		public override void WM_LButtonDown (short x, short y)
		{
			aedRect src = new aedRect ();
			// Screen coordinates are made relative to the bar before hit-testing. src receives the
			// rectangle of the title that was hit.
			int index = getIndexFromPixel (Utils.GetShort (x - GetScreenPosition ().X), Utils.GetShort (y - GetScreenPosition ().Y), ref src);
			
			if (index != -1)
			{
				aedApplication.Log.LogMessage (aedLogMessageType.Debug, "aedMenuBar has been clicked at index " + index);
				BringToTop ();
				// Clicking the title of the open menu closes it again.
				if (active == index)
				{ closeActiveMenu (); }
				else
				{
					AddWidget (menuList[index]);
					// The menu opens under its title, 2 px above the bar's bottom edge, so the two
					// overlap.
					menuList[index].SetPos (src.X, Utils.GetShort (GetScreenPosition ().Height - 2));
					menuList[index].Show ();
					active = index;
				}
				RenderState = true;
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Window message that is fired when mouse has been
		/// moved from resting position.
		/// </summary>
		/// <param name='x'>
		/// The x-coordinate of the mouse.
		/// </param>
		/// <param name='y'>
		/// The y-coordinate of the mouse.
		/// </param>
		/// <param name='dx'>
		/// The delta of the movement on the x-axis.
		/// </param>
		/// <param name='dy'>
		/// The delta of the movement on the y-axis.
		/// </param>
		//--------------------------------------------------//
		public override void WM_MouseMove (short x, short y, short dx, short dy)
		{
			aedRect src = new aedRect ();
			int index = getIndexFromPixel (Utils.GetShort (x - GetScreenPosition ().X), Utils.GetShort (y - GetScreenPosition ().Y), ref src);
			
			if (index != active)
			{
				// Any change of hovered title closes the open menu. Landing on another title opens
				// that one, even without a click.
				closeActiveMenu ();
				if (index != -1)
				{
					// active is already -1 here, so the click path opens the menu instead of
					// toggling it closed.
					WM_LButtonDown (x, y);
				}
				RenderState = true;
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Window message that is fired when the mouse leaves
		/// the area of the object.
		/// </summary>
		//--------------------------------------------------//
		public override void WM_MouseLeave ()
		{
			if (active != -1)
			{
				// The menu stays open when the pointer has moved from the bar into it.
				if (!menuList[active].IsMouseOver ())
				{ closeActiveMenu (); }
			}
			
			RenderState = true;
			base.WM_MouseLeave ();
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Closes any opened menu.
		/// </summary>
		//--------------------------------------------------//
		void closeActiveMenu ()
		{
			if (active == -1)
			{ return; }
			
			int index = active;
			// active is cleared before notifying the menu, because its WM_MouseLeave can call this
			// bar's WM_MouseLeave, which must then find no open menu and not re-enter.
			active = -1;
			menuList[index].WM_MouseLeave ();
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Check if mouse is currently hovering over this
		/// object
		/// </summary>
		//--------------------------------------------------//
		public override bool IsMouseOver ()
		{
			bool childOver = false;
			
			// check if the mouse is over the object that has
			// opened in the menu.
			if (active != -1)
			{
				// The pointer over the open menu counts as over the bar.
				childOver = menuList[active].IsMouseOver ();
			}
			
			// if the mouse isn't over this object, default to the
			// results from the active item's result
			if (!base.IsMouseOver ())
			{ return childOver; }
			
			// best case situation.. 
			return true;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Widget drawing method.
		/// </summary>
		//--------------------------------------------------//
		public override void Render ()
		{
			// display the menus
			Sdl.SDL_Rect dest = new Sdl.SDL_Rect (Constants.MenuBarHorizontalPadding, Constants.MenuBarVerticalPadding, 0, 0);
			aedColor selectedColor = theme.SelectedTextColor.Clone ();
			selectedColor.Alpha = 170;
			
			for (int i = 0; i < menuList.Count; i++)
			{
				aedColor txtColor = (i == active) ? aedColor.White : aedColor.Black;
				IntPtr text = font.RenderText (aedRenderType.Blended, menuList[i].Caption, txtColor);
				Sdl.SDL_Rect src = Utils.GetRectFromSurface (text);
				
				dest.w = src.w;
				dest.h = src.h;
				
				// render "box" the hilights an opened menu
				// shouldn't cause a performance problem as it's just an 8-bit surface
				// blitted onto the sdlSurface.
				if (i == active)
				{
					// The highlight box is sized to the title text and filled with the translucent
					// selection colour.
					IntPtr hilite = DrawLibs.CreateSurface (0, src.w, src.h);
					Sdl.SDL_Rect hiliteRect = Utils.GetRectFromSurface (hilite);
					
					Sdl.SDL_FillRect (hilite, ref hiliteRect, selectedColor.GetSDLInt (hilite));
					Sdl.SDL_BlitSurface (hilite, ref hiliteRect, sdlSurface, ref dest);
					Sdl.SDL_FreeSurface (hilite);
				}
				Sdl.SDL_BlitSurface (text, ref src, sdlSurface, ref dest);
				
				// move position over
				dest.x += Utils.GetShort (src.w + Constants.MenuBarHorizontalPadding);
				
				Sdl.SDL_FreeSurface (text);
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Get the index of a menu by the x and y coordinates.
		/// </summary>
		/// <param name='x'>
		/// X-coordinate.
		/// </param>
		/// <param name='y'>
		/// Y-coordinate.
		/// </param>
		/// <param name='rect'>
		/// Menu rectangle position.
		/// </param>
		/// <returns>
		/// The index of the menu on the menu bar.
		/// </returns>
		//--------------------------------------------------//
		int getIndexFromPixel (short x, short y, ref aedRect rect)
		{
			// Hit areas start at the same horizontal padding as Render. Each area's width comes
			// from GetTextSize rather than the rendered surface.
			aedRect pos = new aedRect (Constants.MenuBarHorizontalPadding, 8, 0, GetScreenPosition ().Height);
			
			for (int i = 0; i < menuList.Count; i++)
			{
				short textWidth = 0;
				short textHeight = 0;
				font.GetTextSize (menuList[i].Caption, ref textWidth, ref textHeight);
				pos.Width = textWidth;
				
				if (pos.IsPointIn (x, y))
				{
					rect = pos;
					return i;
				}
				pos.X += Utils.GetShort (textWidth + Constants.MenuBarHorizontalPadding);
			}
			
			return -1;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Find a menu item by it's ID.
		/// </summary>
		/// <param name='id'>
		/// Menu item ID.
		/// </param>
		/// <returns>
		/// The menu item, or null if not found.
		/// </returns>
		//--------------------------------------------------//
		public aedMenuItem FindMenuItem (string id)
		{
			aedMenuItem item;
			
			foreach (aedMenu mnu in menuList)
			{
				item = mnu.FindMenuItem (id);
				if (item != null)
				{ return item; }
			}
			return null;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Disposes of the object.
		/// </summary>
		//--------------------------------------------------//
		protected override void Dispose (bool isDisposing)
		{
			// Each menu is disposed and then detached by index 0, so DetachMenu keeps active
			// consistent while the list empties.
			while (menuList.Count > 0)
			{
				menuList[0].Dispose ();
				DetachMenu (0);
			}
			
			base.Dispose (isDisposing);
		}
	}
}
