using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI {
	/******************************************************************/
	/// <summary>
	/// Modal dialog box with standard buttons and an optional text prompt.
	/// </summary>
	/******************************************************************/
	public class aedDialogBox : aedWindow {

		private const short buttonWidth = 75;
		private DialogBoxStyle style = DialogBoxStyle.OkOnly;
		private DialogBoxResult result = DialogBoxResult.None;
		private aedButton button1, button2, button3;
		private aedStaticText messageArea;
		private aedTextBox txtEntry;
		private string defaultTextValue = String.Empty;
		private string message = String.Empty;

		/******************************************************************/
		/// <summary>
		/// Set the "dialog box style" property.
		/// </summary>
		/******************************************************************/
		public DialogBoxStyle DialogStyle {
			get { return style; }
			set { style = value; }
		}
		/******************************************************************/
		/// <summary>
		/// Set the "message" property.
		/// </summary>
		/******************************************************************/
		public string Message {
			get { return message; }
			set { message = value; }
		}
		/******************************************************************/
		/// <summary>
		/// If "TextPrompt" is true, return the text entered by the user,
		/// or set the default text value.
		/// </summary>
		/******************************************************************/
		public string TextValue {
			// The default is kept apart and only reaches the entry box when ShowDialog creates it.
			get { if (!TextPrompt) return String.Empty; else return txtEntry.Caption; }
			set { defaultTextValue = value; }
		}

		/******************************************************************/
		/// <summary>
		/// If true, the dialog box will include a text entry box.
		/// </summary>
		/// <remarks>
		/// Read the TextValue property to retrieve the user's entry.
		/// </remarks>
		/******************************************************************/
		public bool TextPrompt = false;
		/******************************************************************/
		/// <summary>
		/// If "TextPrompt" is true, then this property controls the
		/// maximum number of characters allowed in the entry box.
		/// </summary>
		/******************************************************************/
		public int MaxTextEntryLength = 20;

		/******************************************************************/
		/// <summary>
		/// Default constructor for "aedDialogBox".
		/// </summary>
		/******************************************************************/
		public aedDialogBox() {
			canFocus = true;
		}

		/******************************************************************/
		/// <summary>
		/// Show the dialog box on the desktop.
		/// </summary>
		/******************************************************************/
		public void ShowDialog() {
			int windowFlags = (int)aedWindowFlags.Titlebar;
			// YesNoCancel needs room for three 75-pixel buttons: 285 wide against 210 for the
			// others.
			short width = Utils.GetShort(style == DialogBoxStyle.YesNoCancel ? 285 : 210);
			aedRect pos = new aedRect(-2, -2, width, 70);

			this.Create(aedApplication.RootWidget, pos, Caption, windowFlags);
			aedApplication.FocusWidget = this;
			ID = "DLG";

			// Set dialog width, depending on caption size
			if (!Utils.StringIsNullOrEmpty(Caption)) {
				short captionWidth = 0;
				short captionHeight = 0;
				captionLabel.Font.GetTextSize(Caption, ref captionWidth, ref captionHeight);
				aedApplication.Log.LogMessage(aedLogMessageType.Debug, "Caption width: " + captionWidth + ", width: " + width);
				// The caption needs a 10-pixel margin. When it does not fit, the width becomes
				// caption + 30, e.g. a 200-pixel caption gives 230.
				if (captionWidth + 10 > width) {
					width = Utils.GetShort(captionWidth + 30);
					this.SetSize(width, 100);
				}
			}

			// If we have a message, we display a word-wrapped text area. This automatically resizes
			// the window to fit all of the text inside the message.
			if (!Utils.StringIsNullOrEmpty(message)) {
				messageArea = new aedStaticText();
				messageArea.WordWrap = true;
				// The root's height is passed so the wrapped text is not cut. The actual height is
				// measured next.
				messageArea.Create(this, new aedRect(5, 5, Utils.GetShort(width - 10), aedApplication.RootWidget.Position.Height), message);
				messageArea.ID = "DLG_messagearea";
				short height = messageArea.GetRenderedHeight();
				// The text area is at least buttonWidth / 4 = 18 pixels high (integer division).
				if (height < buttonWidth / 4) height = buttonWidth / 4;
				aedApplication.Log.LogMessage(aedLogMessageType.Debug, "Word wrap height is " + height);
				// The window grows to the text height + 70 + 5, e.g. 40 pixels of text gives 115.
				this.SetSize(width, Utils.GetShort(height + pos.Height + 5));
				messageArea.SetSize(messageArea.Position.Width, height);
			}

			// If we need to display a prompt, we resize the window a little bit
			if (TextPrompt) {
				txtEntry = new aedTextBox();
				// The entry box goes 60 pixels above the current bottom, and the window then grows
				// by 20.
				txtEntry.Create(this, new aedRect(10, Utils.GetShort(Position.Height - 60), Utils.GetShort(width - 20), 20), defaultTextValue);
				txtEntry.ID = "DLG_entry";
				txtEntry.MaxLength = MaxTextEntryLength;
				this.SetSize(width, Utils.GetShort(this.getMyPosition().Height + 20));
				txtEntry.SelectAllText();
				txtEntry.KeyDown += new aedEventHandler(handleKeyPress);
				// Focus moves from the dialog to the entry box so typing goes there at once.
				aedApplication.FocusWidget = txtEntry;
			}

			// Buttons are now employed
			short titleHeight = 0;
			if (this.hasWindowFlag(windowFlags, aedWindowFlags.Titlebar))
				titleHeight = 29;
			short clientHeight = Utils.GetShort((Position.Height - titleHeight) - 3);
			clientArea.SetSize(clientArea.Position.Width, clientHeight);
			short loc1 = 20;
			// Three button slots: left at 20, centered, and 20 from the right. With width 210
			// these are 20, 68 and 115; with 285 they are 20, 105 and 190.
			short loc2 = Utils.GetShort((width / 2) - (buttonWidth / 2));
			short loc3 = Utils.GetShort((width - buttonWidth) - loc1);
			if (style == DialogBoxStyle.OkOnly) {
				button1 = makeButton(loc2, DialogBoxStandardCaptions.Ok);
			} else if (style == DialogBoxStyle.YesNoCancel) {
				button1 = makeButton(loc1, DialogBoxStandardCaptions.Yes);
				button2 = makeButton(loc2, DialogBoxStandardCaptions.No);
				button3 = makeButton(loc3, DialogBoxStandardCaptions.Cancel);
			} else {
				button1 = makeButton(loc1, style == DialogBoxStyle.OkCancel ? DialogBoxStandardCaptions.Ok : DialogBoxStandardCaptions.Yes);
				button2 = makeButton(loc3, style == DialogBoxStyle.OkCancel ? DialogBoxStandardCaptions.Cancel : DialogBoxStandardCaptions.No);
			}
			this.BringToTop();
		}

		/******************************************************************/
		/// <summary>
		/// Create a new button and attach a handler to it.
		/// </summary>
		/******************************************************************/
		private aedButton makeButton(short xloc, DialogBoxStandardCaptions standardCaption) {
			string caption = aedApplication.GetLanguageCaption((int)standardCaption);
			aedButton result = new aedButton();
			result.Create(this, new aedRect(xloc, -3, buttonWidth, 25), caption);
			result.MouseLeftButtonDown += new aedEventHandler(handleClick);
			// The ID encodes the caption's numeric value after the four-character "DLG_" prefix.
			// handleClick parses it back from index 4, so the prefix length must stay four.
			result.ID = "DLG_" + ((int)standardCaption).ToString();
			return result;
		}

		private void handleClick(object sender, aedEventArgs e) {
			aedButton button = (aedButton)sender;
			string id = button.ID;
			int eventType = Utils.GetInt(id.Substring(4));
			// An ID matching no case leaves result unchanged, but the dialog still closes.
			switch (eventType) {
				case (int)DialogBoxStandardCaptions.Ok:
					result = DialogBoxResult.Ok;
					break;
				case (int)DialogBoxStandardCaptions.Cancel:
					result = DialogBoxResult.Cancel;
					break;
				case (int)DialogBoxStandardCaptions.Yes:
					result = DialogBoxResult.Yes;
					break;
				case (int)DialogBoxStandardCaptions.No:
					result = DialogBoxResult.No;
					break;
			}
			this.closeDialog();
		}

		private void handleKeyPress(object sender, aedEventArgs e) {
			if (e != null && e.Data != null) {
				aedKeyEvent ke = (aedKeyEvent)e.Data;
				// If ENTER/RETURN is pressed, we close the dialog with an "OK"
				if (ke.Unicode == 13) {
					// The handler is detached first, so later key presses do not close the dialog
					// again.
					txtEntry.KeyDown -= new aedEventHandler(handleKeyPress);
					result = DialogBoxResult.Ok;
					this.closeDialog();
				}
			}
		}

		/******************************************************************/
		/// <summary>
		/// Close this dialog box.
		/// </summary>
		/******************************************************************/
		private void closeDialog() {
			// The dialog is hidden, not disposed. The result reaches listeners as the Data of
			// StateChanged.
			this.Hide();
			aedApplication.FocusWidget = null;
			RaiseEvent(aedEvents.StateChanged, this, new aedEventArgs(result));
		}

		protected override void Dispose(bool isDisposing) {
			if (isDisposing) {
				if (messageArea != null) {
					messageArea.Dispose();
					messageArea = null;
				}
				if (txtEntry != null) {
					// Handlers are detached before their widgets are disposed.
					txtEntry.KeyDown -= new aedEventHandler(handleKeyPress);
					txtEntry.Dispose();
					txtEntry = null;
				}
				if (button1 != null) {
					button1.MouseLeftButtonDown -= new aedEventHandler(handleClick);
					button1.Dispose();
					button1 = null;
				}
				if (button2 != null) {
					button2.MouseLeftButtonDown -= new aedEventHandler(handleClick);
					button2.Dispose();
					button2 = null;
				}
				if (button3 != null) {
					button3.MouseLeftButtonDown -= new aedEventHandler(handleClick);
					button3.Dispose();
					button3 = null;
				}
			}
			base.Dispose(isDisposing);
		}
	}
}
