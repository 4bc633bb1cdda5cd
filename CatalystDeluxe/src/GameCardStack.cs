/*
 * Part of Tableau holding its card widgets, its click callbacks and the open stack's fixed screen
 * position; Dispose releases the card list through CleanupCardList.
 */
using System;
using System.Collections.Generic;

#region Card Stack Widget
public sealed partial class Tableau : IDisposable
{
    #region Fields
    private static short StackOpenPositionX = 71;
    private static short StackOpenPositionY = 96;

    private List<Card> cards;
    private ActionCallback cardClickCallback;
    private EventHandler deckClickHandler;
    #endregion

    #region Methods
    public void Dispose()
    {
        CleanupCardList();
    }
    #endregion
}
#endregion
