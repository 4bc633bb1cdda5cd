using System;
using System.Collections.Generic;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	
	/// <summary>
	/// A list box widget
	/// </summary>
	public class aedListBox : aedWidget
	{
		/// <summary>
		/// Lines are kept in display order, and Size reports their count.
		/// </summary>
		protected List<string> strings;
		
		#region Properties
		/// <summary>
		/// Get the amount of items in the current list.
		/// </summary>
		public int Size
		{
			get { return strings.Count; }
		}
		#endregion
		
		protected int currentLine;
		
		//--------------------------------------------------//
		/// <summary>
		/// Constructor
		/// </summary>
		//--------------------------------------------------//
		public aedListBox ()
		{
			Border = aedBorderTypes.Round;
			strings = new List<string>();
		}
		
		#region Manage List Items
		/// <summary>
		/// Add a new string to the listbox.
		/// </summary>
		/// <param name='s'>
		/// String to add.
		/// </param>
		public void Add(string s)
		{
			strings.Add(s);
			reRender = true;
		}
		
		/// <summary>
		/// Insert a new string at a specific line in the list.
		/// </summary>
		/// <param name='line'>
		/// Line to insert after.
		/// </param>
		/// <param name='s'>
		/// String to be entered.
		/// </param>
		public void Insert(int line, string s)
		{
			// s becomes item number line and the old item there moves down. line == Count appends,
			// and indices outside 0..Count throw.
			strings.Insert(line, s);
			reRender = true;
		}
		
		/// <summary>
		/// Delete a line in the list.
		/// </summary>
		/// <param name='line'>
		/// Line number to delete.
		/// </param>
		public void Delete(int line)
		{
			if (line < 0 || line >= strings.Count)
			{ return; }
			
			strings.RemoveAt(line);
			reRender = true;
		}
		
		/// <summary>
		/// Delete a range of lines between 2 line numbers.
		/// </summary>
		/// <param name='startLine'>
		/// Start of line deletion.
		/// </param>
		/// <param name='endLine'>
		/// End of line deletion.
		/// </param>
		public void Delete(int startLine,int endLine)
		{
			// Count is allowed because the end of a range is exclusive. Delete(2,5) removes items
			// 2, 3 and 4, and argument order does not matter. Equal arguments remove one item.
			if (startLine < 0 || startLine > strings.Count
				|| endLine < 0 || endLine > strings.Count)
			{ return; }
			
			if (startLine == endLine)
			{ Delete(startLine); }
			else if (startLine < endLine)
			{
				strings.RemoveRange(startLine, (endLine - startLine));
			} else
			{
				strings.RemoveRange(endLine, (startLine - endLine));
			}
			reRender = true;
		}
		#endregion
		
		//--------------------------------------------------//
		/// <summary>
		/// Draw the list box.
		/// </summary>
		//--------------------------------------------------//
		public override void Render ()
		{
			Sdl.SDL_Rect dest = Utils.GetRectFromSurface(sdlSurfaceObject);
			// The text area is inset 6 px on the left and right and 3 px on the top and bottom.
			aedRect myPos = new aedRect (6, 3, Utils.GetShort(dest.w - 12), Utils.GetShort(dest.h - 6));
			
			Sdl.SDL_Rect destPos = new Sdl.SDL_Rect(myPos.X, myPos.Y, 0, 0);
			aedColor txtColor;
			IntPtr text;
			Sdl.SDL_Rect sourcePos;
			
			foreach (string s in strings)
			{
				if (!Utils.StringIsNullOrEmpty(s))
				{
					txtColor = (isEnabled) ? theme.DefaultTextColor : theme.DisabledTextColor;
					txtColor.Alpha = AlphaValue;
					text = font.RenderText(aedRenderType.Blended, s, txtColor);
					sourcePos = Utils.GetRectFromSurface(text);
					
					dest.w = myPos.Width;
					dest.h = sourcePos.h;
					
					destPos.w = dest.w;
					destPos.h = dest.h;
					
					// render the text
					if (destPos.y <= myPos.Bottom)
					{
						if ((myPos.Bottom - destPos.y) < dest.h)
						{ dest.h = Utils.GetShort(myPos.Bottom - destPos.y); }
						if (dest.w > sourcePos.w)
						{ dest.w = sourcePos.w; }
						Sdl.SDL_BlitSurface(text, ref dest, sdlSurface, ref destPos);
					}
					Sdl.SDL_FreeSurface(text);
				}
				// Null or empty strings still advance, by the previous line's height plus 1. An
				// empty first line moves down only 1 px, because h is still 0.
				destPos.y += Utils.GetShort(destPos.h + 1);
			}
		}
	}
}
