using System;

namespace CyneRix.SDLWinMgr.aedGUI
{
	
	/// <summary>
	/// Menu item for an aedMenu object.
	/// </summary>
	public class aedMenuItem : aedObject
	{
		/// <summary>
		/// Sub-menu for a menu item.
		/// </summary>
		public aedMenu Child;
		
		string caption = string.Empty;
		/// <summary>
		/// Get/Set the display text for the menu item.
		/// </summary>
		/// <returns>
		/// The caption.
		/// </returns>
		public string Caption
		{
			get
			{
				// A caption like "$$12" is looked up via GetLanguageCaption with 12; any other
				// text returns unchanged.
				if (caption.StartsWith ("$$"))
				{ return aedApplication.GetLanguageCaption (Utils.GetInt (caption.Substring (2))); }
				return caption;
			}
			set { caption = value; }
		}
		
		/// <summary>
		/// An ID that can be assigned to the menu item.
		/// </summary>
		public string ID;
		
		public aedMenuItem ()
		{
		}
		
		protected override void Dispose (bool isDisposing)
		{
			if (Child != null)
			{
				Child.Dispose ();
				// Clearing Child stops a repeated Dispose from disposing the sub-menu twice.
				Child = null;
			}
			
			base.Dispose (isDisposing);
		}
	}
}
