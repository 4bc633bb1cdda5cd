using System;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Summary description for Tab.
	/// </summary>
	public class aedTab : aedWidget
	{
		#region Properties

		/// <summary>
		/// Caption that will be displayed for the tab
		/// </summary>
		public override string Caption
		{
			get { return base.Caption; }
			set
			{
				base.Caption = value;
				// The handle width depends on the caption, so it is re-measured on next access.
				tabHandleWidth = 0;
			}
		}

		/// <summary>
		/// Width of this tab's clickable region
		/// </summary>
		public int TabHandleWidth
		{
			get
			{
				// Zero means the cached width is stale. An empty caption gives 50 without caching
				// it, so it is checked on every access.
				if(tabHandleWidth <= 0)
				{
					if(Utils.StringIsNullOrEmpty(Caption))
					{
						return 50;
					}
					
					Int16 w = 0;
					Int16 h = 0;
					Font.GetTextSize(Caption, ref w, ref h);
					// Text 40 pixels wide gives 40 plus TabHandleCaptionPadding.
					tabHandleWidth = w + Constants.TabHandleCaptionPadding;
				}

				return tabHandleWidth;
			}
		}

		private int tabHandleWidth;

		#endregion

		#region Functions

		/// <summary>
		/// Reset the size of this tab's handle, it will be recalculated when this
		/// property is accessed
		/// </summary>
		public void ResetTabHandleWidth()
		{
			tabHandleWidth = 0;
		}

		#endregion
	}
}
