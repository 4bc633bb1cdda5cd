using System;
using System.Collections.Generic;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Summary description for TabContainer.
	/// </summary>
	public class aedTabContainer : aedWidget
	{ 
		#region Local Variables

		/// <summary>
		/// Space reserved at the right edge for the scroll buttons
		/// </summary>
		private const int scrollButtonMargin = 25;
		
		/// <summary>
		/// List of aedTabs that have been added to this control
		/// </summary>
		private List<aedTab> tabs;

		/// <summary>
		/// What tab is currently visible
		/// </summary>
		private int activeTab = -1;

		/// <summary>
		/// Scroll left button
		/// </summary>
		private aedButton leftScrollButton;

		/// <summary>
		/// Scroll right button
		/// </summary>
		private aedButton rightScrollButton;

		/// <summary>
		/// The index into our tab list of the first tab we should render
		/// </summary>
		private int firstTabToShow;

		#endregion

		#region Constructors
		
		/// <summary>
		/// Constructor
		/// </summary>
		public aedTabContainer()
		{
			tabs = new List<aedTab>();
		}

		#endregion
		
		#region Functions
	
		public override void Create(aedWidget thisParent, aedRect pos, string caption)
		{
			// First create the object, and then the scroll buttons
			base.Create (thisParent, pos, caption);

			// Get the positions for the scroll buttons (12x16 pixels each and 1 pixel from the top)
			aedRect leftPos = new aedRect(Utils.GetShort(GetScreenPosition().Width - scrollButtonMargin), 1, 12, 16);
			// Both arrows sit 1 pixel from the top, in the 25-pixel margin at the right end of the
			// handle strip, 13 pixels apart.
			leftScrollButton = new aedButton(aedButtonTypes.ButtonArrowLeft);
			leftScrollButton.Create (this, leftPos, string.Empty);

			// Move the same rectangle 13 pixels to the right for the other button
			leftPos.X += 13;
			rightScrollButton = new aedButton(aedButtonTypes.ButtonArrowRight);
			rightScrollButton.Create (this, leftPos, string.Empty);

			leftScrollButton.MouseLeftButtonDown += new aedEventHandler(leftScrollClick);
			rightScrollButton.MouseLeftButtonDown += new aedEventHandler(rightScrollClick);
		}

		/// <summary>
		/// Scroll left button was clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void leftScrollClick(object sender, aedEventArgs e)
		{
			// Only step while enabled; recalcScrollingButtons clamps the index either way.
			if(leftScrollButton.IsEnabled == true)
			{
				firstTabToShow--;
			}

			// The scroll buttons' states depend on the number, widths, and visibility of the showing tabs
			recalcScrollingButtons();
		}

		/// <summary>
		/// Scroll right button was clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rightScrollClick(object sender, aedEventArgs e)
		{
			if(rightScrollButton.IsEnabled == true)
			{
				firstTabToShow++;
			}

			// The scroll buttons' states depend on the number, widths, and visibility of the showing tabs
			recalcScrollingButtons();
		}

		/// <summary>
		/// Show the container
		/// </summary>
		public override void Show()
		{
			isVisible = true;
			// Only the active tab is shown; the others must stay hidden.
			if(tabs.Count > 0 && activeTab >= 0 && activeTab < tabs.Count)
			{
				tabs[activeTab].Show();
			}

			// Show all non-tab child widgets now (i.e., the scroll buttons)
			for(int i = 0; i < Children.Count; i++)
			{
				// Tabs are skipped here so that inactive tabs do not become visible.
				if(Children[i] as aedTab == null)
				{
					Children[i].Show();
				}
			}

			recalcScrollingButtons();
			RenderState = true;
		}

		/// <summary>
		/// Need to recalculate the scroll button's enabled state based on whether or
		/// not the user can scroll either way
		/// </summary>
		private void recalcScrollingButtons()
		{
			// Make sure that the first tab that we're going to show is in the bounds of our
			// tab list
			if(firstTabToShow > tabs.Count - 1)
			{
				// With no tabs this gives -1, which the next check lifts to 0.
				firstTabToShow = tabs.Count - 1;
			}

			if(firstTabToShow < 0)
			{
				firstTabToShow = 0;
			}

			// Can't scroll left if the first tab to show is the first tab in our list
			leftScrollButton.IsEnabled = firstTabToShow > 0;

			// Can't scroll right if the current tab to show, PLUS the tabs that will appear to its right
			// will extend past our right-most boundary
			rightScrollButton.IsEnabled = false;
			// Both sums stop at the first tab that crosses rightEdge, so totalTabWidth only covers
			// tabs up to that point.
			int state = 0;
			// For a container 300 wide, rightEdge = 300 - 25 - 1 = 274.
			int rightEdge = getMyPosition().Width - scrollButtonMargin - 1;
			int totalTabWidth = 0;
			for(int i = firstTabToShow; i < tabs.Count; i++)
			{
				state += tabs[i].TabHandleWidth;
				totalTabWidth += tabs[i].TabHandleWidth;
				if(state > rightEdge)
				{
					rightScrollButton.IsEnabled = true;
					break;
				}
			}

			// Set the visibility of the scroll buttons if there are enough tabs to 
			// warrant allowing the user to scroll
			if(firstTabToShow == 0 &&
				totalTabWidth <= rightEdge)
			{
				// Hidden only when scrolled to the start and all tabs fit.
				leftScrollButton.Hide();
				rightScrollButton.Hide();
			}
			else
			{
				leftScrollButton.Show();
				rightScrollButton.Show();
			}
		}

		/// <summary>
		/// Adding a child widget
		/// </summary>
		/// <param name="win"></param>
		/// <returns></returns>
		public override bool AddWidget(aedWidget win)
		{
			// Only allow aedTab widgets to be added
			if(win as aedTab != null)
			{
				bool result = base.AddWidget(win);

				// The first tab added becomes the active one.
				if(activeTab < 0)
				{
					activeTab = 0;
				}

				// Adding the same tab again does not duplicate it in the list.
				if(tabs.Contains(win as aedTab) == false)
				{
					tabs.Add(win as aedTab);
					// The tab body sits below the 18-pixel handle strip and takes the parent's
					// size.
					win.SetPos(0, 18);
					win.SetSize(Constants.WidgetTakeOverParentSize, Constants.WidgetTakeOverParentSize);
					// Every tab after the first starts hidden.
					if(tabs.Count != 1)
					{
						tabs[tabs.Count - 1].Hide();
					}
				}

				recalcScrollingButtons();
				return result;
			}
			else if(win == leftScrollButton ||
				win == rightScrollButton)
			{
				// Besides tabs, only the two scroll buttons are accepted as children.
				return base.AddWidget(win);
			}
			else
			{
				aedApplication.Log.LogMessage(aedLogMessageType.Warning, "Warning -- attempted to add non-Tab control to TabContainer");
				return false;
			}
		}

		/// <summary>
		/// Render
		/// </summary>
		public override void Render()
		{
			DrawLibs.SurfaceLock(sdlSurface);

			// The body border starts at y 19, just below the handles.
			int rectH = getMyPosition().Height - 18 - 1;
			int rectW = getMyPosition().Width - 1;

			DrawLibs.DrawRect(sdlSurface, 0, 
				19, rectW, rectH, getDefaultBorderColor());

			int x = 0;			

			// Draw our tab handles, starting from the 'firstTabToShow' so that the
			// scrolling buttons can simply adjust that variable to indicate scrolling
			for(int i = firstTabToShow; i < tabs.Count; i++)
			{
				int cw = tabs[i].TabHandleWidth;
				// Same right limit as rightEdge in the click and scroll code, so drawn and
				// clickable handles match.
				if(x + cw > rectW - scrollButtonMargin)
				{
					break;
				}

				aedColor clr = getDefaultBorderColor().Clone();
				if(i != activeTab)
				{
					// Inactive handles are drawn at alpha 150.
					clr.Alpha = 150;
				}

				// Handle outline: a 5-pixel slant up, the top edge, then a slant down.
				DrawLibs.DrawLine(sdlSurface, x, 18, x + 5, 1, clr);
				DrawLibs.DrawLine(sdlSurface, x + 5, 1, x + cw - 6, 1, clr);
				DrawLibs.DrawLine(sdlSurface, x + cw - 6, 1, x + cw - 1, 18, clr);

				if(i == activeTab)
				{
					// Overdraw the body border under the active handle so that tab opens into the
					// body.
					DrawLibs.DrawLine(sdlSurface, x + 1, 19, x + cw - 1, 19, theme.DefaultWindowBackgroundColor);
				}

				Font.RenderText(aedRenderType.Blended,
					sdlSurface, Utils.GetShort(x + 8), Utils.GetShort((18 - Font.Height) / 2 + 2), tabs[i].Caption, 
						i == activeTab ? theme.DefaultTextColor.Clone() : theme.DisabledTextColor.Clone(), null);	
						
				x += cw;
			}

			DrawLibs.SurfaceUnlock(sdlSurface);		
		}

		/// <summary>
		/// Tabs were created with styles that may need reset (i.e., text was changed, so the size of the tab
		/// is no longer accurate)
		/// </summary>
		public void ResetTabSizeForLanguageChange()
		{
			// Widths are re-measured lazily on next access.
			foreach(aedTab tab in tabs)
			{
				tab.ResetTabHandleWidth();
			}
		}

		/// <summary>
		/// The left mouse button was pressed
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public override void WM_LButtonDown (Int16 x, Int16 y)
		{
			Int16 ay = Utils.GetShort(x - GetScreenPosition().X);
			Int16 ax = Utils.GetShort(y - GetScreenPosition().Y);

			// Only clicks in the top 18-pixel handle strip switch tabs.
			if(ax < 18)
			{
				// Find the tab that was clicked
				int tabWillChangeTo = -1;
				int scanner = 0;
				int rightEdge = GetScreenPosition().Width - scrollButtonMargin - 1;
				// Walk the visible handles left to right, accumulating their widths to find the
				// one under the click.
				for(int i = firstTabToShow; i < tabs.Count; i++)
				{
					if(scanner + tabs[i].TabHandleWidth > rightEdge)
					{
						break;
					}

					if(ay >= scanner &&
						ay < scanner + tabs[i].TabHandleWidth)
					{
						tabWillChangeTo = i;
						break;
					}

					scanner += tabs[i].TabHandleWidth;
				}

				// A click past the last visible handle leaves the active tab unchanged.
				if(tabWillChangeTo < 0 || tabWillChangeTo > tabs.Count - 1)
				{
					return;
				}

				// Change the visibility of the tabs accordingly
				tabs[activeTab].Hide();
				activeTab = tabWillChangeTo;
				tabs[activeTab].Show();
				RenderState = true;
			}
		}

		protected override void Dispose(bool isDisposing)
		{
			tabs.Clear();

			if(leftScrollButton != null)
			{
				leftScrollButton.MouseLeftButtonDown -= new aedEventHandler(leftScrollClick);
				leftScrollButton.Dispose();
			}

			if(rightScrollButton != null)
			{
				rightScrollButton.MouseLeftButtonDown -= new aedEventHandler(rightScrollClick);
				rightScrollButton.Dispose();
			}
			
			base.Dispose (isDisposing);
		}

		#endregion
	}
}
