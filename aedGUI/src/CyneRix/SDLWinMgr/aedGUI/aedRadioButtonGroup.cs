using System.Collections.Generic;

namespace CyneRix.SDLWinMgr.aedGUI
{
	
	/// <summary>
	/// Group of radio buttons where only one is allowed to be active
	/// at a time.
	/// </summary>
	public class aedRadioButtonGroup : aedWidget
	{
		/// <summary>
		/// An index into buttons, where -1 means nothing is selected.
		/// </summary>
		int selected = -1;
		List<aedRadioButton> buttons;
		
		/// <summary>
		/// The y position of the next button. Each button is 18 px tall at a 22 px pitch, so n
		/// buttons leave the group 3 + 22n tall.
		/// </summary>
		short nextY = 3;
		
		/// <summary>
		/// Get the currently selected radio button's index.
		/// </summary>
		/// <value>The selected button.</value>
		public int SelectedButton
		{
			get { return selected; }
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Constructor.
		/// </summary>
		//--------------------------------------------------//
		public aedRadioButtonGroup()
		{
			canFocus = false;
			buttons = new List<aedRadioButton>();
			Border = aedBorderTypes.Round;
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Add a radio button to the group
		/// </summary>
		/// <param name="caption">
		/// Caption of the radio button.
		/// </param>
		/// <param name="id">
		/// ID for the radio button.  Should be unique.
		/// </param>
		//--------------------------------------------------//
		public void AddButton(string caption, string id)
		{
	   		aedRadioButton btn = new aedRadioButton();
			btn.Create(this, new aedRect(3, nextY, GetScreenPosition().Width, 18), caption);
			buttons.Add(btn);
			btn.ID = id;
			
			// set new height
			nextY = (short)(nextY + 22);
			SetSize(getMyPosition().Width, nextY);
			
			// Only the first button added becomes selected automatically. Later additions leave
			// the selection alone.
			if (selected == -1)
			{
				selected = buttons.Count - 1;
				btn.Checked = true;
			}
			
			RenderState = true;
	    }
		
		//--------------------------------------------------//
		/// <summary>
		/// Remove a button from the group.
		/// </summary>
		/// <remarks>
		/// This method requires the group to re-layout the
		/// buttons.
		/// </remarks>
		/// <param name='index'>
		/// Index of the button to remove.
		/// </param>
		//--------------------------------------------------//
		public void RemoveButton(int index)
		{
			if (index < 0 || index >= buttons.Count)
			{ return; }

			// remove it from the collection
			aedRadioButton btn = buttons[index];
			// Shrinks the group by one button pitch, the reverse of AddButton.
			nextY -= 22;
			SetSize(getMyPosition().Width, nextY);
			RemoveWidget(btn);
			buttons.RemoveAt(index);
			// Keeps selected pointing at the same button: indices above the removed one shift down
			// by one, and removing the selected button leaves none selected.
			if (index < selected)
			{ selected--; }
			else if (index == selected)
			{ selected = -1; }
			
			// delete it
			btn.Dispose();
			
			// adjust control positioning so that
			// they are within px range of 4
			for (int i = index; i < buttons.Count; i++)
			{
				// Each following button moves up by its height plus 4. With the 18 px height from
				// AddButton that is 22, matching the add pitch.
				short x = buttons[i].Position.X;
				short y = (short)(buttons[i].Position.Y - buttons[i].Position.Height - 4);
				buttons[i].SetPos(x, y);
			}
			
			// refresh layout
			RenderState = true;
		}

		//--------------------------------------------------//
		/// <summary>
		/// Set the selected button by it's ID.
		/// </summary>
		/// <param name="buttonID">
		/// The ID of the button to select.
		/// </param>
		//--------------------------------------------------//
		public void SelectButton(string buttonID)
		{
			// If the ID is not found or names a widget that is not a radio button, the cast gives
			// null and nothing changes.
			SelectButton(FindWidget(buttonID) as aedRadioButton);
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Select a radio button in the group by the button
		/// object itself.
		/// </summary>
		/// <param name="sender">
		/// The radio button to be selected.
		/// </param>
		//--------------------------------------------------//
		public void SelectButton(aedRadioButton sender)
		{
			if (sender == null)
			{ return; }
			
			// Exactly the matching button ends up checked. If sender is not in this group, every
			// button is unchecked and selected keeps its old value.
			for (int i = 0; i < buttons.Count; i++)
			{
				if (buttons[i] == sender)
				{
					selected = i;
					buttons[i].Checked = true;
				} else
				{
					buttons[i].Checked = false;
				}
			}
			// Redraws and raises StateChanged on every call, even when the button was already
			// selected.
			RenderState = true;

			// fire event
			RaiseEvent(aedEvents.StateChanged, this, null);
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Window message for when the object loses focus.
		/// </summary>
		//--------------------------------------------------//
		public override void WM_LostFocus ()
		{
			if (selected >= 0 && selected < buttons.Count)
			{ buttons[selected].ActiveBorder = false; }
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Disposes of the widget.
		/// </summary>
		//--------------------------------------------------//
		protected override void Dispose (bool isDisposing)
		{
			// Disposes every button the group still holds. Buttons removed earlier were already
			// disposed by RemoveButton.
			foreach (aedRadioButton btn in buttons)
			{ btn.Dispose(); }
			buttons.Clear();
			
			base.Dispose (isDisposing);
		}
	}
}
