/*
 * Builds and tears down the card widgets for the current deck. It forwards their clicks, and
 * clicks on the deck widget, to handlers that the caller registers. SetCardTheme must run before
 * ResetCards, since the theme selects the image files. Card clicks reach callers as CardEventArgs
 * carrying the card's SlotIndex, and the deck widget's listener stays attached only while at least
 * one deck handler is registered.
 */
using System;
using System.Collections.Generic;
using Tao.Sdl;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;

#region Card Stack Widget
public sealed partial class Tableau
{
    #region Fields
    private string cardTheme;
    #endregion

    #region Dimensions
    public static int CardWidth()
    {
        // Card size is taken from the StackOpenPosition values, so changing those offsets resizes
        // the cards too.
        return StackOpenPositionX;
    }

    public static int CardHeight()
    {
        return StackOpenPositionY;
    }
    #endregion

    #region Cards
    public void SetCardTheme(string theme)
    {
        cardTheme = theme;
    }

    // the 52 cards, then the two jokers when they are used: hidden, with the theme's images
    public void ResetCards()
    {
        CleanupCardList();
        cards = new List<Card>();

        int count = Rules.UseJokers() ? 54 : 52;
        for (int i = 0; i < count; i++)
        {
            // Index i maps to rank i % 13 + 1 and suit i / 13: i = 27 gives the Two of Hearts (27
            // % 13 + 1 = 2, 27 / 13 = 2). Indexes 52 and 53 are the jokers.
            Card card = (i < 52) ? new Card((Rank)(i % 13 + 1), (Suit)(i / 13)) : new Card(Rank.Joker, Suit.Jokers);
            card.SlotIndex = i;
            card.Create(aedApplication.RootWidget, new aedRect(0, 0, (short)CardWidth(), (short)CardHeight()), string.Empty);

            IntPtr loaded = SdlImage.IMG_Load(Utils.GetAbsoluteFilePath(Layout.ImagePath + string.Format(StringResourceLoader.LoadString(1966445004), cardTheme, i)));
            // The loaded surface is converted to the display's format with alpha and the original
            // is freed, so only the converted copy is kept.
            card.Image = new aedImage(Sdl.SDL_DisplayFormatAlpha(loaded));
            Sdl.SDL_FreeSurface(loaded);

            card.MouseLeftButtonDown += new aedEventHandler(OnCardClicked);
            cards.Add(card);
        }
    }

    public List<Card> GetCards()
    {
        return cards;
    }

    public void HideCard(int index)
    {
        cards[index].Hide();
    }

    public void CleanupCardList()
    {
        // Before the first ResetCards, cards is null and there is nothing to release.
        if (cards == null)
        {
            return;
        }

        foreach (Card card in cards)
        {
            card.MouseLeftButtonDown -= new aedEventHandler(OnCardClicked);
            card.Dispose();
        }

        cards.Clear();
    }
    #endregion

    #region Input
    public void AddCardClickHandler(ActionCallback callback)
    {
        cardClickCallback += callback;
    }

    public void RemoveCardClickHandler(ActionCallback callback)
    {
        cardClickCallback -= callback;
    }

    public void AddDeckClickHandler(EventHandler handler)
    {
        // The first handler attaches the deck widget's listener once; later handlers only join the
        // delegate.
        if (deckClickHandler == null)
        {
            aedApplication.RootWidget.FindWidget(StringResourceLoader.LoadString(1966444020)).MouseLeftButtonDown += new aedEventHandler(OnDeckClicked);
        }

        deckClickHandler += handler;
    }

    public void RemoveDeckClickHandler(EventHandler handler)
    {
        deckClickHandler -= handler;
        // Detaches the widget listener once the last handler is removed, so attach and detach stay
        // paired.
        if (deckClickHandler == null)
        {
            aedApplication.RootWidget.FindWidget(StringResourceLoader.LoadString(1966444020)).MouseLeftButtonDown -= new aedEventHandler(OnDeckClicked);
        }
    }

    private void OnCardClicked(object sender, aedEventArgs e)
    {
        if (cardClickCallback != null)
        {
            cardClickCallback(this, new CardEventArgs(((Card)sender).SlotIndex));
        }
    }

    private void OnDeckClicked(object sender, aedEventArgs e)
    {
        if (deckClickHandler != null)
        {
            deckClickHandler(this, EventArgs.Empty);
        }
    }
    #endregion
}
#endregion
