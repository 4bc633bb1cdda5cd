/*
 * Carries the index of a clicked card, NoIndex by default, and defines the callback type
 * GameController registers with the Tableau for card clicks.
 */
using System;

#region Card Clicked
public sealed class CardEventArgs : EventArgs
{
    public int CardIndex = Layout.NoIndex;

    public CardEventArgs(int cardIndex)
    {
        CardIndex = cardIndex;
    }
}
#endregion

#region Card Click Callback
public delegate void ActionCallback(object sender, CardEventArgs e);
#endregion
