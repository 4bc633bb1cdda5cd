using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Contains any necessary information to pass while
	///  calling events. Since all of our events will 
	///  essentially call the same thing (Onclick or OnTextEntry)
	///  with no need to distinguish which widget called it,
	///  we can define a reciever function that acceps this 
	///  class of object as its argument. This lets us be lazy
	///  and not have to define 50 versions of the same 
	///  function with different parameters.
	/// </summary>
	public class aedEventArgs : EventArgs
	{
		/// <summary>
		/// Set only by the constructor; handlers can't replace it, though a mutable object it
		/// refers to can change.
		/// </summary>
		public readonly object Data;
		public aedEventArgs (object d)
		{
			Data = d;
		}
	}
}
