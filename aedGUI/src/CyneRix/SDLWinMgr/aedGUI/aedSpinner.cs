using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Summary description for Spinner.
	/// </summary>
	public class aedSpinner : aedWidget
	{
		#region Properties

		/// <summary>
		/// Minimum value that this aedSpinner can hold
		/// </summary>
		public int Min
		{
			get { return min; }
		}

		/// <summary>
		/// Maximum value that this aedSpinner can hold
		/// </summary>
		public int Max
		{
			get { return max; }
		}

		/// <summary>
		/// What this object keeps track of... its value
		/// </summary>
		public int Value
		{
			get { return spinvalue; }
			set
			{
				// Clamp to [min, max] before storing. With a range of 0..10, assigning 15 stores
				// 10 and the text box shows "10".
				int val = value;
				if(val < min)
				{
					val = min;
				}
				if(val > max)
				{
					val = max;
				}

				// The text box always shows the clamped value, not the raw one that was assigned.
				textBox.Caption = val.ToString();
				spinvalue = val;
				RenderState = true;
				// ValueChanged is raised on every assignment, even when the clamped value equals
				// the previous one.
				RaiseEvent(aedEvents.ValueChanged, this, null);
			}
		}

		#endregion

		#region Local Variables

		private int min = Int32.MinValue;
		private int max = Int32.MaxValue;
		private int spinvalue;
		private aedButton buttonUp, buttonDown;
		private aedTextBox textBox;
		private bool settingCaption;

		#endregion

		#region Constructors

		/// <summary>
		/// New aedSpinner
		/// </summary>
		public aedSpinner()
		{}

		#endregion

		#region Functions

		/// <summary>
		/// Create the spinner component and its sub-components
		/// </summary>
		/// <param name="archive"></param>
		public override void Create(aedWidget parent, aedRect position, string caption)
		{
			base.Create (parent, position, caption);

			Int16 buttonWidth = 20;
			// Each arrow button takes half the height. A height of 31 gives 15, so the down button
			// starts at y 15.
			Int16 halfSize = Utils.GetShort(position.Height / 2);

			// Text box first
			textBox = new aedTextBox();
			// The text box fills the width left of the 20-pixel button column. Its "0" caption
			// matches the initial spinvalue of 0.
			textBox.Create(this, new aedRect(0, 0, Utils.GetShort(position.Width - buttonWidth), position.Height), "0");
			textBox.TextAlign = aedJustifications.Right;
			textBox.CharacterMask = aedTextBox.IntegerOnly;
			// Typed text flows back into Value through handleTextBoxChange, so it gets clamped
			// too.
			textBox.TextChanged += new aedEventHandler(handleTextBoxChange);

			// Setup buttons, but use MouseLeftButtonDown instead of Click events
			// so that they can be held down
			buttonUp = new aedButton(aedButtonTypes.ButtonArrowUp);
			buttonUp.Create(this, new aedRect(Utils.GetShort(position.Width - buttonWidth), 0, buttonWidth, halfSize), string.Empty);
			buttonUp.Border = aedBorderTypes.None;
			buttonUp.MouseLeftButtonDown += new aedEventHandler(handleButtonUpClicked);

			buttonDown = new aedButton(aedButtonTypes.ButtonArrowDown);
			buttonDown.Create(this, new aedRect(Utils.GetShort(position.Width - buttonWidth), halfSize, buttonWidth, halfSize), string.Empty);
			buttonDown.Border = aedBorderTypes.None;
			buttonDown.MouseLeftButtonDown += new aedEventHandler(handleButtonDownClicked);
		}

		/// <summary>
		/// Set the minimum/maximum range that the spinner can hold
		/// </summary>
		/// <param name="minval"></param>
		/// <param name="maxval"></param>
		public void SetRange(int minval, int maxval)
		{ 
			// A range where min is not below max is ignored, and the previous range stays in
			// force.
			if(minval >= maxval)
			{
				return;
			}

			min = minval;
			max = maxval;
		
			// Kick the spinner value on up or down to stay within its bounds
			Value = spinvalue;
		}

		#endregion
		
		#region Event Handler Functions

		private void handleTextBoxChange(object sender, aedEventArgs args)
		{
			// This happens because we're setting the Spinner's value from within
			// the context of its textbox's TextChanged event above this
			if(settingCaption == true)
			{
				return;
			}

			// The flag blocks re-entry if assigning Value makes the text box raise TextChanged
			// again.
			settingCaption = true;
			Value = Utils.GetInt(textBox.Caption);
			settingCaption = false;
		}

		private void handleButtonUpClicked(object sender, aedEventArgs args)
		{
			// Each mouse-down steps by one. The Value setter stops the value at the range ends.
			Value += 1;
		}

		private void handleButtonDownClicked(object sender, aedEventArgs args)
		{
			Value -= 1;
		}

		#endregion

		/// <summary>
		/// Dispose of all of the resources used by this window object,
		/// including the underlying SDL_Surface itself
		/// </summary>
		/// <param name="isDisposing">True if this function was called explictly, else false</param>
		protected override void Dispose(bool isDisposing)
		{
			if(textBox != null)
			{
				// A new delegate for the same method and target compares equal, so this detaches
				// the handler added in Create.
				textBox.TextChanged -= new aedEventHandler(handleTextBoxChange);
				textBox.Dispose();
			}

			if(buttonUp != null)
			{
				buttonUp.MouseLeftButtonDown -= new aedEventHandler(handleButtonUpClicked);
				buttonUp.Dispose();
			}

			if(buttonDown != null)
			{
				buttonDown.MouseLeftButtonDown -= new aedEventHandler(handleButtonDownClicked);
				buttonDown.Dispose();
			}

			base.Dispose(isDisposing);
		}
	}
}
