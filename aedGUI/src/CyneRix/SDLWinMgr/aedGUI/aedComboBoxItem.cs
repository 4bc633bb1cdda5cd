using System;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// An entry of a combo box, sorted by its description.
	/// </summary>
	public struct aedComboBoxItem : System.IComparable
	{
		public object Data;
		public string Description;

		public int CompareTo (object o)
		{
			// Throws if o is null or any type other than aedComboBoxItem.
			aedComboBoxItem s = (aedComboBoxItem)o;
			return string.Compare (Description, s.Description);

		}
	}
}
