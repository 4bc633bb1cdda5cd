/*
 * Holds every path, widget id, settings key, format pattern, text and log message as a fixed table
 * keyed by integer id, and LoadString looks one up. The other files pass these ids instead of
 * literals, so several pairs must agree: the settings keys with Rules.Load and Rules.Save, the
 * stat and score formats with the way ScoreKeeper splits lines on '|', and the TextKey values with
 * the ids of their texts.
 */
using System.Collections.Generic;

#region String Resources
public sealed class StringResourceLoader
{
    #region Fields
    /// <summary>
    /// Built once as a static readonly table and only read afterwards. The '{0}|{1}.png' card image
    /// pattern takes the theme and the card's slot index, and '{0}.wav' takes the lowercase effect
    /// name. The score pattern puts the name first, which is why the reader takes the last three
    /// fields as numbers.
    /// </summary>
    private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
    {
        #region - paths and files ('|' stands for the directory separator) -
        { 1966440452, "data|images|" },
        { 1966440487, "data|sounds|" },
        { 1966440512, "data|" },
        { 1966441093, "data|lastgame.txt" },
        { 1966441116, "data|backgrounds|" },
        { 1966441141, "|marker.png" },
        { 1966445001, "|table.png" },
        { 1966445002, "layout.xml" },
        { 1966445003, "settings.txt" },
        { 1966445004, "{0}|{1}.png" },
        { 1966445005, "{0}.wav" },
        { 1966445006, "/usr/share/fonts/truetype/dejavu/" },
        { 1966445007, "DejaVuSans" },
        #endregion

        #region - widget ids -
        { 1966441894, "drawPileCount" },
        { 1966441915, "discardPileCount" },
        { 1966442624, "undoButton" },
        { 1966443206, "exchangesCount" },
        { 1966443247, "totalScore" },
        { 1966443300, "roundScore" },
        { 1966444020, "deck" },
        { 1966445101, "menuNewGame" },
        { 1966445102, "menuUndo" },
        { 1966445103, "menuFinishRound" },
        { 1966445104, "menuLoadGame" },
        { 1966445105, "menuSaveAndQuit" },
        { 1966445106, "menuStatistics" },
        { 1966445107, "menuReloadSettings" },
        { 1966445108, "menuQuit" },
        { 1966445109, "menuBar" },
        #endregion

        #region - settings -
        { 1966441030, "green" },
        { 1966443050, "reset" },
        { 1966445201, "CardTheme" },
        { 1966445202, "StackCount" },
        { 1966445203, "ScreenWidth" },
        { 1966445204, "ScreenHeight" },
        { 1966445205, "Ruleset" },
        { 1966445206, "UseJokers" },
        { 1966445207, "RestartOption" },
        { 1966445208, "Background" },
        { 1966445209, "HighScores" },
        { 1966445210, "PlayerName" },
        { 1966445211, "ScoreFile" },
        { 1966445212, "{0}={1}" },
        #endregion

        #region - formats -
        { 1966440553, "{0} of {1}" },
        { 1966441560, "," },
        { 1966441568, "{0}: {1}" },
        { 1966441658, "{0}|{1}|{2}|{3}|{4}|{5}" },
        { 1966445401, "{0:#,0}" },
        { 1966445402, "{0}. {1}  {2}" },
        { 1966445403, "  <" },
        { 1966445404, "stat|{0}|{1}|{2}|{3}" },
        { 1966445405, "score|{0}|{1}|{2}|{3}" },
        { 1966445406, "{0}, jokers {1}:\n  {2} played, {3} won" },
        #endregion

        #region - texts -
        { 1966440568, "Joker" },
        { 1966444298, "There is no saved game to resume." },
        { 1966444331, "No game has been played yet." },
        { 1966445301, "You won!" },
        { 1966445302, "Game over" },
        { 1966445303, "Your score makes the high score list. Please enter your name:" },
        { 1966445304, "Resume the saved game?" },
        { 1966445305, "Catalyst Deluxe" },
        { 1966445306, "High Scores" },
        { 1966445307, "Statistics" },
        { 1966445308, "No high scores yet." },
        #endregion

        #region - errors and log -
        { 1966441045, "Shuffling the deck" },
        { 1966441062, "Drew " },
        { 1966441083, "No stack left to advance to" },
        { 1966441602, " selected as the first card" },
        { 1966441630, " selected as the second card" },
        { 1966441674, " can be picked" },
        { 1966441707, " deselected" },
        { 1966441754, "Card " },
        { 1966441766, " clicked" },
        { 1966441783, "Position in the stack: " },
        { 1966441965, "Round score {0}, exchanges {1}, total {2}" },
        { 1966445501, "Couldn't initialize SDL" },
        { 1966445502, "Couldn't set the video mode" },
        { 1966445503, "Couldn't open the audio device" },
        #endregion
    };
    #endregion

    #region Methods
    public static string LoadString(int id)
    {
        // An unknown id throws KeyNotFoundException instead of returning null or an empty string.
        return strings[id];
    }
    #endregion
}
#endregion
