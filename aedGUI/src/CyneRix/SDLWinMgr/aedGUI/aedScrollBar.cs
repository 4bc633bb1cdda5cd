using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Summary description for Scroll.
	/// </summary>
	public class aedScrollBar : aedSlider
	{
		#region Properties
		
		/// <summary>
		/// Widget's user-selectable text to be associated with the windows event messages
		/// </summary>
		public override string ID
		{
			get { return base.ID; }
			set
			{
				base.ID = value;
				// Child IDs are built from the bar's ID, so "scroll" gives "scroll_btnUp" and
				// "scroll_btnDown", or _btnLeft and _btnRight when horizontal. The buttons exist
				// only after Create.
				buttonUp.ID = value + (buttonUp.ButtonType == aedButtonTypes.ButtonArrowUp ? "_btnUp" : "_btnLeft");
				buttonDown.ID = value + (buttonDown.ButtonType == aedButtonTypes.ButtonArrowDown ? "_btnDown" : "_btnRight");
			}
		}			

		#endregion

		#region Local Variables

		private aedButton buttonUp;
		private aedButton buttonDown;

		#endregion

		#region Constructors

		/// <summary>
		/// New aedScrollBar object
		/// </summary>
		public aedScrollBar() : base(aedOrientation.Vertical)
		{}
		
		/// <summary>
		/// New aedScrollBar object with the given orientation
		/// </summary>
		public aedScrollBar(aedOrientation orient) : base(orient)
		{}
		
		#endregion

		#region Functions

		/// <summary>
		/// Create a Scrollbar object
		/// </summary>
		/// <param name="pos"></param>
		public override void Create(aedWidget parent, aedRect position, string caption)
		{
			// The bar is created first because it becomes the parent of both arrow buttons.
			base.Create (parent, position, caption);
	
			if(orientation == aedOrientation.Vertical)
			{
				buttonUp	= new aedButton(aedButtonTypes.ButtonArrowUp);
				// An 18 px arrow button sits at each end of the bar and fills its width. The
				// second button is anchored to the far edge.
				buttonUp.Create(this, new aedRect(0, 0, Constants.WidgetTakeOverParentSize, 18), string.Empty);
				buttonDown	= new aedButton(aedButtonTypes.ButtonArrowDown);
				buttonDown.Create(this, new aedRect(0, Constants.WidgetAnchorParentOtherEdge, Constants.WidgetTakeOverParentSize, 18), string.Empty);
			}
			else
			{
				buttonUp	= new aedButton(aedButtonTypes.ButtonArrowLeft);
				buttonUp.Create(this, new aedRect(0, 0, 18, Constants.WidgetTakeOverParentSize), string.Empty);
				buttonDown	= new aedButton(aedButtonTypes.ButtonArrowRight);
				buttonDown.Create(this, new aedRect(Constants.WidgetAnchorParentOtherEdge, 0, 18, Constants.WidgetTakeOverParentSize), string.Empty);
			}

			// The arrow buttons step the value by 1, not by BigChange.
			buttonUp.MouseLeftButtonDown += new aedEventHandler(buttonUpClicked);
			buttonDown.MouseLeftButtonDown += new aedEventHandler(buttonDownClicked);
			buttonUp.Border = aedBorderTypes.None;
			buttonDown.Border = aedBorderTypes.None;

			// Matches the 18 px arrow buttons so the elevator track leaves out both ends.
			elevatorButtonAdjustmentSize = 18;
		}

		/// <summary>
		/// Button up clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="data"></param>
		private void buttonUpClicked(object sender, aedEventArgs data)
		{
			modifyScrollBarFromSender(sender, false);
		}

		/// <summary>
		/// Button down clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="data"></param>
		private void buttonDownClicked(object sender, aedEventArgs data)
		{
			modifyScrollBarFromSender(sender, true);
		}

		/// <summary>
		/// Modify scroll bar!  whee!  FUN!
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="data"></param>
		private void modifyScrollBarFromSender(object sender, bool increment)
		{
			// The base event handlers all pass in the sender as type aedWidget
			aedWidget widget = sender as aedWidget;

			if(widget == null)
			{
				return;
			}

			// All aedScrollBars have their button- widgets parented to themselves
			// So when one of our buttons gets clicked, we can change ourselves.  
			aedScrollBar bar = widget.Parent as aedScrollBar;

			// A sender whose parent is not a scroll bar is ignored.
			if(bar == null)
			{
				return;
			}

			if(increment == true)
			{
				bar.incrementValue(false);
			}
			else
			{
				bar.decrementValue(false);
			}
		}

		/// <summary>
		/// Dispose of all of the resources used by this window object,
		/// including the underlying SDL_Surface itself
		/// </summary>
		/// <param name="isDisposing">True if this function was called explictly, else false</param>
		protected override void Dispose(bool isDisposing)
		{
			if(buttonUp != null)
			{
				// A new delegate for the same method and target compares equal, so this removes
				// the handler added in Create.
				buttonUp.MouseLeftButtonDown -= new aedEventHandler(buttonUpClicked);
				buttonUp.Dispose();
			}

			if(buttonDown != null)
			{
				buttonDown.MouseLeftButtonDown -= new aedEventHandler(buttonDownClicked);
				buttonDown.Dispose();
			}

			// The base dispose runs last, after the child buttons have been released.
			base.Dispose(isDisposing);
		}
		
		#endregion
	}
}
