/*
 * Shows a focusable, enabled label in blue text that underlines itself while the pointer is over
 * it and passes its URL to Utils.OpenHyperlink on a left click.
 */
using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI {
	/******************************************************************/
	/// <summary>
	/// Widget for rendering text with active links.
	/// </summary>
	/******************************************************************/
	public class aedLinkLabel : aedStaticText {
		private string url = String.Empty;
		public string URL {
			get { return url; }
			set { url = value; }
		}

		/******************************************************************/
		/// <summary>
		/// Default constructor for the class.
		/// </summary>
		/******************************************************************/
		public aedLinkLabel() {
			canFocus = true;
			isStatic = false;
			isEnabled = true;
			FontSize = theme.DefaultFontSize;
			textColor = aedColor.Blue;
		}

		public override void WM_MouseEnter() {
			// Setting TextUnderline calls updateFont, which loads an underlined font and marks the
			// widget for redrawing.
			this.TextUnderline = true;
			base.WM_MouseEnter();
		}

		public override void WM_MouseLeave() {
			this.TextUnderline = false;
			base.WM_MouseLeave();
		}

		public override void WM_LButtonDown(short x, short y) {
			aedApplication.Log.LogMessage(aedLogMessageType.Debug, "Clicked on a link label!  URL: " + url);
			// With a null or empty URL the click is only logged and nothing is opened.
			if (!Utils.StringIsNullOrEmpty(url)) {
				Utils.OpenHyperlink(url);
			}
		}
	}
}
