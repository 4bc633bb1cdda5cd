/*
 * A clickable card image that carries its rank, suit, scoring value and slot index. The
 * two-argument constructor leaves it hidden. MoveTo places, shows and raises it, and Render adds a
 * translucent black overlay while it is selected.
 */
using System;
using Tao.Sdl;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;

#region Card Widget
public sealed class Card : aedStaticImage
{
    #region Fields
    private bool disabled;

    public int Value;
    public Rank CardRank;
    /// <summary>
    /// Defaults to Jokers, so a card made with the empty constructor counts as a joker in ToString
    /// and in the controller's joker checks.
    /// </summary>
    public Suit CardSuit = Suit.Jokers;
    public int SlotIndex = Layout.NoIndex;
    #endregion

    #region Constructors
    public Card()
    {

    }

    public Card(Rank v, Suit s)
    {
        #region - initialize -
        CardRank = v;
        CardSuit = s;
        isVisible = false;
        #endregion

        #region - properties -
        // The value is the rank's number capped at 10. A rank numbered 7 scores 7, and one
        // numbered 12 scores 10; GameController.CanRemove tests sums of three such values against
        // multiples of 10.
        Value = (int)v;
        if (Value > 10)
        {
            Value = 10;
        }
        #endregion
    }
    #endregion

    #region Methods
    // a selected card is drawn with a dark overlay
    public void SetSelected(bool selected)
    {
        disabled = selected;
        RenderState = true;
    }

    public bool IsSelected()
    {
        return disabled;
    }

    // places the card and shows it above the cards moved before it
    public void MoveTo(short x, short y)
    {
        SetPos(x, y);
        Show();
        BringToTop();
    }

    public override void Render()
    {
        base.Render();

        if (disabled)
        {
            // A temporary surface the card's size is filled with black at alpha 100, blitted over
            // the card's surface and freed again, so the overlay is rebuilt on every render while
            // selected.
            IntPtr alpha = DrawLibs.CreateSurface(16384u, (int)position.Width, (int)position.Height);
            Sdl.SDL_Rect rect = Utils.GetRectFromSurface(alpha);

            Sdl.SDL_FillRect(alpha, ref rect, new aedColor(0, 0, 0, 100).GetSDLInt(alpha));
            Sdl.SDL_BlitSurface(alpha, ref rect, sdlSurface, ref rect);
            Sdl.SDL_FreeSurface(alpha);
        }
    }

    public override string ToString()
    {
        // Jokers get one fixed text; every other card formats its rank and suit names into the
        // loaded pattern.
        if (CardSuit != Suit.Jokers)
        {
            return string.Format(StringResourceLoader.LoadString(1966440553), CardRank.ToString(), CardSuit.ToString());
        }

        return StringResourceLoader.LoadString(1966440568);
    }
    #endregion
}
#endregion
