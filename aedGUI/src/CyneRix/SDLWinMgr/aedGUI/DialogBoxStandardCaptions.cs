/*
 * Enumerates the standard dialog button captions, numbered consecutively from 65000.
 */
namespace CyneRix.SDLWinMgr.aedGUI {
    public enum DialogBoxStandardCaptions : int {
        Ok      = 65000,
        Yes     = 65001,
        No      = 65002,
        Cancel  = 65003,
    }
}
