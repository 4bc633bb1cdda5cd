#region Card Rank
/// <summary>
/// Ace to King are 1 to 13, built as i % 13 + 1 in ResetCards; Joker is 0.
/// </summary>
public enum Rank
{
    Joker = 0,
    Ace = 1,
    Two = 2,
    Three = 3,
    Four = 4,
    Five = 5,
    Six = 6,
    Seven = 7,
    Eight = 8,
    Nine = 9,
    Ten = 10,
    Jack = 11,
    Queen = 12,
    King = 13
}
#endregion

#region Card Suit
/// <summary>
/// Clubs to Spades are i / 13 for the first 52 cards; Jokers marks the two extra cards.
/// </summary>
public enum Suit
{
    Clubs = 0,
    Diamonds = 1,
    Hearts = 2,
    Spades = 3,
    Jokers = 4
}
#endregion

#region Sound Effects
/// <summary>
/// Each name in lower case is the file that is loaded, so Shuffle plays shuffle.wav.
/// </summary>
public enum SoundEffect
{
    Shuffle,
    Deal,
    Select,
    Win,
    Lose
}
#endregion

#region Texts
// the values are the texts' ids in the string table
public enum TextKey
{
    WonCaption = 1966445301,
    LostCaption = 1966445302,
    EnterName = 1966445303,
    ResumeQuestion = 1966445304
}
#endregion

namespace CyneRix.CatalystDeluxe
{
    #region Playing Ruleset
    public enum PlayingRuleset
    {
        // after a removal the next card goes on the same stack
        Catalyst = 0,
        Classic = 1
    }
    #endregion
}
