/*
 * Holds the game's settings as static state. The static constructor loads them from the key=value
 * settings file on first use, the accessors hand them out, and Save writes them back in the same
 * key=value layout. Keys and the output format come from the string table, so Load and Save must
 * use the same ids. StackPositions derives each stack's x coordinate from the screen width and the
 * stack count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CyneRix.SDLWinMgr;
using CyneRix.CatalystDeluxe;

#region Rules
// the game's settings, read from the settings file in the data folder and written back by Save()
public sealed class Rules
{
    #region Fields
    /// <summary>
    /// Resolved once, when the class is initialized; the folder and the file name are joined before
    /// the path is made absolute.
    /// </summary>
    private static readonly string settingsFile = Utils.GetAbsoluteFilePath(StringResourceLoader.LoadString(1966440512) + StringResourceLoader.LoadString(1966445003));
    private const int SidebarWidth = 240;
    private const int LeftMargin = 10;

    private static string cardTheme;
    private static int stackCount;
    private static int screenWidth;
    private static int screenHeight;
    private static PlayingRuleset ruleset;
    private static bool useJokers;
    private static string scoreFileName;

    public static string RestartOption;
    public static string Background;
    public static bool HighScoresEnabled;
    public static string PlayerName;
    #endregion

    #region Constructors
    /// <summary>
    /// Runs Load the first time any member of Rules is touched, so a missing file or key surfaces
    /// as a TypeInitializationException at that first access.
    /// </summary>
    static Rules()
    {
        Load();
    }
    #endregion

    #region Methods
    public static string ScoreFile
    {
        get { return Utils.GetAbsoluteFilePath(scoreFileName); }
    }

    public static void Load()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();

        // Lines without '=', or starting with it, are skipped. A key repeated later overwrites the
        // earlier value, and only the first '=' splits, so values may contain '='.
        foreach (string line in File.ReadAllLines(settingsFile))
        {
            int split = line.IndexOf('=');
            if (split > 0)
            {
                values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
        }

        // Every key must be present, because the dictionary indexer throws KeyNotFoundException
        // for a missing one.
        cardTheme = values[StringResourceLoader.LoadString(1966445201)];
        stackCount = Utils.GetInt(values[StringResourceLoader.LoadString(1966445202)]);
        screenWidth = Utils.GetInt(values[StringResourceLoader.LoadString(1966445203)]);
        screenHeight = Utils.GetInt(values[StringResourceLoader.LoadString(1966445204)]);
        // Parsed ignoring case, so 'classic' and 'Classic' both give PlayingRuleset.Classic; an
        // unknown name throws.
        ruleset = (PlayingRuleset)Enum.Parse(typeof(PlayingRuleset), values[StringResourceLoader.LoadString(1966445205)], true);
        useJokers = Utils.GetBool(values[StringResourceLoader.LoadString(1966445206)]);
        RestartOption = values[StringResourceLoader.LoadString(1966445207)];
        Background = values[StringResourceLoader.LoadString(1966445208)];
        HighScoresEnabled = Utils.GetBool(values[StringResourceLoader.LoadString(1966445209)]);
        PlayerName = values[StringResourceLoader.LoadString(1966445210)];
        scoreFileName = values[StringResourceLoader.LoadString(1966445211)];
    }

    public static void Save()
    {
        string format = StringResourceLoader.LoadString(1966445212);

        // Replaces the whole file, writing the keys in the order Load reads them; the ruleset is
        // written by name, which Enum.Parse in Load reads back.
        File.WriteAllLines(settingsFile, new string[]
        {
            string.Format(format, StringResourceLoader.LoadString(1966445201), cardTheme),
            string.Format(format, StringResourceLoader.LoadString(1966445202), stackCount),
            string.Format(format, StringResourceLoader.LoadString(1966445203), screenWidth),
            string.Format(format, StringResourceLoader.LoadString(1966445204), screenHeight),
            string.Format(format, StringResourceLoader.LoadString(1966445205), ruleset),
            string.Format(format, StringResourceLoader.LoadString(1966445206), useJokers),
            string.Format(format, StringResourceLoader.LoadString(1966445207), RestartOption),
            string.Format(format, StringResourceLoader.LoadString(1966445208), Background),
            string.Format(format, StringResourceLoader.LoadString(1966445209), HighScoresEnabled),
            string.Format(format, StringResourceLoader.LoadString(1966445210), PlayerName),
            string.Format(format, StringResourceLoader.LoadString(1966445211), scoreFileName)
        });
    }

    public static string GetCardTheme()
    {
        return cardTheme;
    }

    public static int StackCount()
    {
        return stackCount;
    }

    // the stacks share the table left of the sidebar (deck, undo button and scoreboards)
    public static int[] StackPositions()
    {
        int[] positions = new int[stackCount];
        // Integer division splits the width left of the sidebar evenly. With a screen width of 800
        // and 5 stacks, step is (800 - 240) / 5 = 112, giving 10, 122, 234, 346 and 458. A stack
        // count of 0 throws DivideByZeroException.
        int step = (screenWidth - SidebarWidth) / stackCount;

        for (int i = 0; i < stackCount; i++)
        {
            positions[i] = LeftMargin + i * step;
        }

        return positions;
    }

    public static int ScreenWidth()
    {
        return screenWidth;
    }

    public static int ScreenHeight()
    {
        return screenHeight;
    }

    public static PlayingRuleset GetRuleset()
    {
        return ruleset;
    }

    public static bool UseJokers()
    {
        return useJokers;
    }

    /// <summary>
    /// The enum values double as string-table ids, so a new TextKey needs a matching entry there.
    /// </summary>
    public static string GetText(TextKey key)
    {
        return StringResourceLoader.LoadString((int)key);
    }

    public static string FormatScore(int score)
    {
        // Formats with group separators and no decimals; under a culture that uses commas, 12345
        // becomes 12,345.
        return string.Format(StringResourceLoader.LoadString(1966445401), score);
    }
    #endregion
}
#endregion
