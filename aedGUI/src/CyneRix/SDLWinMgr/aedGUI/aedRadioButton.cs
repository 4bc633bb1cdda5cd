using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Radio button widget.
	/// </summary>
	public class aedRadioButton : aedWidget
	{
		bool checkstate;
		/// <summary>
		/// Whether the radio button is checked or not.
		/// </summary>
		/// <value>The checked.</value>
		public bool Checked
		{
			get { return checkstate; }
			// Marks the button for redraw only. The group's selected index is not updated, so use
			// the group's SelectButton to keep the two in step.
			set
			{
				checkstate = value;
				RenderState = true;
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Constructor.
		/// </summary>
		//--------------------------------------------------//
		public aedRadioButton ()
		{
			canFocus = true;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Window message for when the left button has been
		/// pressed.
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
			aedApplication.Log.LogMessage (aedLogMessageType.Debug, "radio button clicked");
			// The click changes the selection only through a parent group. A button outside a
			// group does not toggle itself.
			if (Parent != null)
			{
				if (Parent is aedRadioButtonGroup)
				{
					((aedRadioButtonGroup)Parent).SelectButton (this);
				}
			}
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Widget drawing method.
		/// </summary>
		//--------------------------------------------------//
		public override void Render ()
		{
			// render text
			if (!Utils.StringIsNullOrEmpty(Caption))
	    	{
				// The caption starts at x = 20 so it clears the circle, which spans x 2..16, and
				// it is centred vertically.
				Font.RenderText (aedRenderType.Blended,
		                         sdlSurface,
				                 20,
				                 Utils.GetShort((Position.Height-Font.Height) / 2),
				                 Caption,
				                 theme.DefaultTextColor, null);
			}
			
			// draw the circle
			short center = 9;
			// With center 9 the outer radius is 7 and the inner dot's radius is 9/3 + 1 = 4.
			short outerRadius = (short)(center-2);
			short innerRadius = (short)((center/3)+1);
			
			// The circle routines write pixels directly, so the surface stays locked until the
			// matching unlock below.
			DrawLibs.SurfaceLock (sdlSurface);
			DrawLibs.FillCircle (sdlSurface, center, center, outerRadius, aedColor.White);
			DrawLibs.DrawCircle (sdlSurface, center, center, outerRadius, theme.DisabledTextColor);
			
			if (Checked)
			{
				// The theme colour is cloned so that setting Alpha does not change the shared
				// theme colour.
				aedColor color = theme.SelectedTextColor.Clone ();
				color.Alpha = AlphaValue;
				DrawLibs.FillCircle (sdlSurface, center, center, innerRadius, color);
			}
			
			DrawLibs.SurfaceUnlock (sdlSurface);
		}
	}
}
