/*
 * Shows the high score table when high scores are enabled, and, when asked to restart, starts a
 * new game either at once (table disabled) or after the dialog closes. The restart flag travels
 * from ShowHighScores to OnHighScoresClosed in the dialog's UserData, so the handler needs no
 * other state.
 */
using System.Collections.Generic;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;

#region Game Controller
public sealed partial class GameController
{
    #region High Scores
    // the high score table in a dialog, the new entry marked by its rank; closing it after a restart starts the next game
    private void ShowHighScores(bool restart, int rank, bool won)
    {
        if (!Rules.HighScoresEnabled)
        {
            if (restart)
            {
                StartGame();
            }
            return;
        }

        List<ScoreKeeper.HighScore> scores = scorer.GetHighScores();
        // An empty table gets a single placeholder line instead of rows; otherwise the text starts
        // empty and gains one line per entry.
        string table = (scores.Count == 0) ? StringResourceLoader.LoadString(1966445308) : string.Empty;

        for (int i = 0; i < scores.Count; i++)
        {
            table += string.Format(StringResourceLoader.LoadString(1966445402), i + 1, scores[i].Name, Rules.FormatScore(scores[i].Score));
            // rank is counted from 1, like i + 1, so a rank of 3 marks the third row; a rank
            // outside 1 to Count marks no row.
            if (i + 1 == rank)
            {
                table += StringResourceLoader.LoadString(1966445403);
            }
            table += '\n';
        }

        aedDialogBox dialog = new aedDialogBox();
        dialog.Caption = won ? Rules.GetText(TextKey.WonCaption) : StringResourceLoader.LoadString(1966445306);
        dialog.Message = table;
        dialog.DialogStyle = DialogBoxStyle.OkOnly;
        dialog.UserData = restart;
        dialog.StateChanged += new aedEventHandler(OnHighScoresClosed);
        dialog.ShowDialog();
    }

    private void OnHighScoresClosed(object sender, aedEventArgs e)
    {
        aedDialogBox dialog = (aedDialogBox)sender;
        bool restart = Utils.GetBool(dialog.UserData);

        // The handler is detached before disposing, so the dialog keeps no reference to this
        // controller.
        dialog.StateChanged -= new aedEventHandler(OnHighScoresClosed);
        dialog.Dispose();

        if (restart)
        {
            StartGame();
        }
    }
    #endregion
}
#endregion
