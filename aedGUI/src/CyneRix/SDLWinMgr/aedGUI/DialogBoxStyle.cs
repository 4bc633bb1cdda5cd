namespace CyneRix.SDLWinMgr.aedGUI
{
    /// <summary>
    /// Combination of selcandidates that will appear on DialogBox.
    /// </summary>
    public enum DialogBoxStyle : int
    {
        /// <summary>
        /// OkOnly (0) is the enum's default, so an unset style means OkOnly.
        /// </summary>
        OkOnly      = 0,
        OkCancel    = 1,
        YesNo       = 2,
        YesNoCancel = 3,
    }
}
