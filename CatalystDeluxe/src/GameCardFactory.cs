/*
 * Random numbers and small UI shortcuts used by the controller and the session. One static
 * RandomSource is swapped for a new one by Prepare at the start of each round, and RandomNext
 * draws from whichever instance is current. The widget helpers look widgets up by id under the
 * root widget. ShowMessage opens a one-button dialog that unhooks and disposes itself when its
 * state changes.
 */
using System;
using CyneRix.SDLWinMgr.aedGUI;

#region Random Source
public sealed class RandomSource
{
    #region Fields
    private Random random = new Random();
    #endregion

    #region Methods
    // a number from min to max, both included
    public int Next(int min, int max)
    {
        // System.Random excludes its upper bound, hence the +1, so Next(0, 3) returns 0, 1, 2 or
        // 3.
        return random.Next(min, max + 1);
    }
    #endregion
}
#endregion

#region Helpers
public sealed class Helpers
{
    #region Fields
    private static RandomSource random = new RandomSource();
    #endregion

    #region Methods
    public static int RandomNext(int min, int max)
    {
        return random.Next(min, max);
    }

    // a new round gets a newly seeded random source
    public static void Prepare()
    {
        random = new RandomSource();
    }

    // input and dealing wait while a dialog box is open
    public static bool IsBusy()
    {
        // Only the root widget's direct children are checked.
        foreach (aedWidget widget in aedApplication.RootWidget.Children)
        {
            if (widget is aedDialogBox && widget.IsVisible)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The widget found under id has to be an aedAnimatedImage for the cast to succeed.
    /// </summary>
    public static void SetFrame(string id, int frame)
    {
        ((aedAnimatedImage)aedApplication.RootWidget.FindWidget(id)).CurrentFrame = (short)frame;
    }

    public static void SetText(string id, string text)
    {
        aedApplication.RootWidget.FindWidget(id).Caption = text;
    }

    public static void ShowMessage(string text)
    {
        aedDialogBox dialog = new aedDialogBox();
        dialog.Message = text;
        dialog.DialogStyle = DialogBoxStyle.OkOnly;
        dialog.StateChanged += new aedEventHandler(OnMessageClosed);
        dialog.ShowDialog();
    }

    /// <summary>
    /// The handler removes itself before disposing the dialog, so it runs once per message box.
    /// </summary>
    private static void OnMessageClosed(object sender, aedEventArgs e)
    {
        aedDialogBox dialog = (aedDialogBox)sender;
        dialog.StateChanged -= new aedEventHandler(OnMessageClosed);
        dialog.Dispose();
    }
    #endregion
}
#endregion
