namespace CyneRix.SDLWinMgr.aedGUI
{
    /// <summary>
    /// DialogBox can have four memberships, Ok and Cancel are sub-set of Yes and No.
    /// </summary>
    public enum DialogBoxResult : int
    {
        /// <summary>
        /// None (0) is the enum's default, so an unassigned result reads as None.
        /// </summary>
        None        = 0,
        Ok          = 1,
        Yes         = 2,
        No          = 3,
        Cancel      = 4,
    }
}
