/*
 * Keeps one multicast delegate per aedEvents kind in a dictionary, so all the public events share
 * a single store instead of a field each. The event accessors go through addHandler and
 * removeHandler, and RaiseEvent looks up the delegate for a kind and calls it. All three take the
 * same lock on the dictionary. Dispose forwards to a virtual Dispose(bool), which subclasses
 * override; aedWindow does so to detach its close button handler before calling the base.
 */
using System;
using System.Collections.Generic;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Base class for widgets, timers and menu items: holds their event handlers.
	/// </summary>
	public class aedObject : IDisposable
	{
		/// <summary>
		/// Entries are never removed. A kind whose handlers were all unsubscribed keeps a null
		/// value, which RaiseEvent treats like an absent key.
		/// </summary>
		private Dictionary<aedEvents, aedEventHandler> handlers = new Dictionary<aedEvents, aedEventHandler>();

		/// <summary>
		/// Each accessor names its own aedEvents value, so a handler added to one event is called
		/// only by RaiseEvent with that same kind.
		/// </summary>
		public event aedEventHandler MouseLeftButtonDown { add { addHandler( aedEvents.MouseLeftButtonDown, value ); } remove { removeHandler( aedEvents.MouseLeftButtonDown, value ); } }
		public event aedEventHandler MouseLeftButtonUp { add { addHandler( aedEvents.MouseLeftButtonUp, value ); } remove { removeHandler( aedEvents.MouseLeftButtonUp, value ); } }
		public event aedEventHandler MouseRightButtonDown { add { addHandler( aedEvents.MouseRightButtonDown, value ); } remove { removeHandler( aedEvents.MouseRightButtonDown, value ); } }
		public event aedEventHandler MouseRightButtonUp { add { addHandler( aedEvents.MouseRightButtonUp, value ); } remove { removeHandler( aedEvents.MouseRightButtonUp, value ); } }
		public event aedEventHandler MouseMiddleButtonDown { add { addHandler( aedEvents.MouseMiddleButtonDown, value ); } remove { removeHandler( aedEvents.MouseMiddleButtonDown, value ); } }
		public event aedEventHandler MouseMiddleButtonUp { add { addHandler( aedEvents.MouseMiddleButtonUp, value ); } remove { removeHandler( aedEvents.MouseMiddleButtonUp, value ); } }
		public event aedEventHandler MouseMove { add { addHandler( aedEvents.MouseMove, value ); } remove { removeHandler( aedEvents.MouseMove, value ); } }
		public event aedEventHandler MouseEnter { add { addHandler( aedEvents.MouseEnter, value ); } remove { removeHandler( aedEvents.MouseEnter, value ); } }
		public event aedEventHandler MouseLeave { add { addHandler( aedEvents.MouseLeave, value ); } remove { removeHandler( aedEvents.MouseLeave, value ); } }
		public event aedEventHandler GotFocus { add { addHandler( aedEvents.GotFocus, value ); } remove { removeHandler( aedEvents.GotFocus, value ); } }
		public event aedEventHandler LostFocus { add { addHandler( aedEvents.LostFocus, value ); } remove { removeHandler( aedEvents.LostFocus, value ); } }
		public event aedEventHandler KeyDown { add { addHandler( aedEvents.KeyDown, value ); } remove { removeHandler( aedEvents.KeyDown, value ); } }
		public event aedEventHandler TextChanged { add { addHandler( aedEvents.TextChanged, value ); } remove { removeHandler( aedEvents.TextChanged, value ); } }
		public event aedEventHandler ScreenResolutionChanged { add { addHandler( aedEvents.ScreenResolutionChanged, value ); } remove { removeHandler( aedEvents.ScreenResolutionChanged, value ); } }
		public event aedEventHandler StateChanged { add { addHandler( aedEvents.StateChanged, value ); } remove { removeHandler( aedEvents.StateChanged, value ); } }
		public event aedEventHandler WindowClosed { add { addHandler( aedEvents.WindowClosed, value ); } remove { removeHandler( aedEvents.WindowClosed, value ); } }
		public event aedEventHandler TimerAlarm { add { addHandler( aedEvents.TimerAlarm, value ); } remove { removeHandler( aedEvents.TimerAlarm, value ); } }
		public event aedEventHandler ValueChanged { add { addHandler( aedEvents.ValueChanged, value ); } remove { removeHandler( aedEvents.ValueChanged, value ); } }

		private void addHandler( aedEvents evt, aedEventHandler handler )
		{
			lock ( handlers )
			{
				aedEventHandler current;
				// On a missing key TryGetValue sets current to null, and null + handler yields
				// handler alone, so the first subscription needs no separate case. The same
				// delegate subscribed twice is kept twice and runs twice.
				handlers.TryGetValue( evt, out current );
				handlers[evt] = current + handler;
			}
		}

		private void removeHandler( aedEvents evt, aedEventHandler handler )
		{
			lock ( handlers )
			{
				aedEventHandler current;
				// Delegate subtraction drops the last matching entry from the invocation list.
				// Subtracting a handler that was never added leaves the list unchanged, and
				// removing the only one stores null.
				if ( handlers.TryGetValue( evt, out current ) )
				{
					handlers[evt] = current - handler;
				}
			}
		}

		/// <summary>
		/// Calls the handlers subscribed to the event of the given kind.
		/// </summary>
		public void RaiseEvent( aedEvents evt, object sender, aedEventArgs args )
		{
			aedEventHandler handler;

			// Only the lookup is locked. Delegates are immutable, so the copy taken here stays
			// valid while other code adds or removes handlers, and such changes take effect from
			// the next raise.
			lock ( handlers )
			{
				handlers.TryGetValue( evt, out handler );
			}

			if ( handler != null )
			{
				// Called outside the lock, so a handler may subscribe, unsubscribe or raise
				// further events on this object without blocking. An exception from one handler
				// stops the rest of the invocation list.
				handler( sender, args );
			}
		}

		public void Dispose()
		{
			Dispose( true );
		}

		/// <summary>
		/// Empty in the base class; aedWindow's override removes its close button handler and then
		/// calls this.
		/// </summary>
		protected virtual void Dispose( bool isDisposing )
		{
		}
	}
}
