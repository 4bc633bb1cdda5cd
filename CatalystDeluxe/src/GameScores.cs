/*
 * Keeps game counts per configuration and a high score list in descending order. Both are loaded
 * from the score file when the object is constructed and rewritten in full after every change. The
 * counts live in two arrays indexed by Slot, with one slot for each ruleset and jokers pair. Each
 * 'stat' line restores one slot and each 'score' line appends one entry in file order, which
 * AddHighScore keeps sorted by score.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CyneRix.SDLWinMgr;
using CyneRix.CatalystDeluxe;

#region Score Keeper
// games played and won per ruleset and jokers, and the high score table, kept in Rules.ScoreFile
public sealed class ScoreKeeper
{
    #region High Score Entry
    public sealed class HighScore
    {
        public string Name;
        public int Score;
        public int Stacks;
        public int Remaining;
    }
    #endregion

    #region Fields
    public const int MaxHighScores = 10;

    /// <summary>
    /// Four slots: two rulesets times jokers off or on, as Slot computes them.
    /// </summary>
    private int[] played = new int[4];
    private int[] won = new int[4];
    private List<HighScore> highScores = new List<HighScore>();
    #endregion

    #region Constructors
    public ScoreKeeper()
    {
        // With no score file yet, all counts stay 0 and the list stays empty.
        if (!File.Exists(Rules.ScoreFile))
        {
            return;
        }

        foreach (string line in File.ReadAllLines(Rules.ScoreFile))
        {
            // Lines are split on '|', the same separator the save formats use.
            string[] parts = line.Split('|');

            if (parts[0] == "stat")
            {
                // Enum.Parse here is case-sensitive and matches the names that Save writes.
                int slot = Slot((PlayingRuleset)Enum.Parse(typeof(PlayingRuleset), parts[1]), Utils.GetBool(parts[2]));
                played[slot] = Utils.GetInt(parts[3]);
                won[slot] = Utils.GetInt(parts[4]);
            }
            else if (parts[0] == "score")
            {
                HighScore entry = new HighScore();
                // The name is everything between the tag and the last three fields, so a name
                // containing '|' is joined back together: 'score|A|B|500|5|0' gives the name 'A|B'
                // and the score 500.
                entry.Name = string.Join("|", parts, 1, parts.Length - 4);
                entry.Score = Utils.GetInt(parts[parts.Length - 3]);
                entry.Stacks = Utils.GetInt(parts[parts.Length - 2]);
                entry.Remaining = Utils.GetInt(parts[parts.Length - 1]);
                highScores.Add(entry);
            }
        }
    }
    #endregion

    #region Statistics
    // a game of the current settings' ruleset and jokers
    public void CountGame(bool isPlayed, bool isWon)
    {
        // Reads the ruleset and jokers from Rules at call time, so after a settings change later
        // games are counted in a different slot.
        Record(Rules.GetRuleset(), Rules.UseJokers(), isPlayed, isWon);
    }

    public void RecordWin(PlayingRuleset ruleset, bool useJokers, bool isPlayed, bool isWon)
    {
        Record(ruleset, useJokers, isPlayed, isWon);
    }

    public int GamesPlayed(PlayingRuleset ruleset, bool useJokers)
    {
        return played[Slot(ruleset, useJokers)];
    }

    public int GamesWon(PlayingRuleset ruleset, bool useJokers)
    {
        return won[Slot(ruleset, useJokers)];
    }

    private void Record(PlayingRuleset ruleset, bool useJokers, bool isPlayed, bool isWon)
    {
        int slot = Slot(ruleset, useJokers);

        if (isPlayed)
        {
            played[slot]++;
        }

        if (isWon)
        {
            won[slot]++;
        }

        Save();
    }

    private static int Slot(PlayingRuleset ruleset, bool useJokers)
    {
        // Classic with jokers gives 1 * 2 + 1 = 3, the last of the four slots.
        return (int)ruleset * 2 + (useJokers ? 1 : 0);
    }
    #endregion

    #region High Scores
    public List<HighScore> GetHighScores()
    {
        return highScores;
    }

    public bool IsHighScore(int score)
    {
        if (score <= 0)
        {
            return false;
        }

        // A positive score qualifies whenever the table has fewer than MaxHighScores entries; once
        // the table is full, it must beat the lowest score, which is the last entry. Scores of 0
        // or less never qualify.
        return highScores.Count < MaxHighScores || score > highScores[highScores.Count - 1].Score;
    }

    // returns the new entry's rank, counted from 1
    public int AddHighScore(string name, int score, int stacks, int remaining)
    {
        HighScore entry = new HighScore();
        entry.Name = name;
        entry.Score = score;
        entry.Stacks = stacks;
        entry.Remaining = remaining;

        int index = 0;
        // Skipping every entry with an equal or higher score places the new one after ties, so
        // earlier entries keep their ranks: adding 300 to 500, 300, 100 inserts at index 2, rank
        // 3.
        while (index < highScores.Count && highScores[index].Score >= score)
        {
            index++;
        }

        highScores.Insert(index, entry);
        // Only the single overflow entry is removed, and it can be the new one itself; in that
        // case the returned rank is MaxHighScores + 1.
        if (highScores.Count > MaxHighScores)
        {
            highScores.RemoveAt(MaxHighScores);
        }

        Save();
        return index + 1;
    }
    #endregion

    #region Score File
    private void Save()
    {
        List<string> lines = new List<string>();

        // Writes a stat line for every slot, including those still at 0, ordered by enum value and
        // then by false before true.
        foreach (PlayingRuleset ruleset in Enum.GetValues(typeof(PlayingRuleset)))
        {
            foreach (bool useJokers in new bool[] { false, true })
            {
                lines.Add(string.Format(StringResourceLoader.LoadString(1966445404), ruleset, useJokers, GamesPlayed(ruleset, useJokers), GamesWon(ruleset, useJokers)));
            }
        }

        foreach (HighScore entry in highScores)
        {
            lines.Add(string.Format(StringResourceLoader.LoadString(1966445405), entry.Name, entry.Score, entry.Stacks, entry.Remaining));
        }

        File.WriteAllLines(Rules.ScoreFile, lines.ToArray());
    }
    #endregion
}
#endregion
