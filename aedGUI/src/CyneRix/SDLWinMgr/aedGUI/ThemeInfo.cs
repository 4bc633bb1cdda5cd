using System;

namespace CyneRix.SDLWinMgr.aedGUI
{
    /// <summary>
    /// Structure used to identify Theme objects.
    /// </summary>
    public struct aedThemeInfo
    {
        /// <summary>
        /// The name to be used in place of someone requesting a Theme.
        /// </summary>
        public String Name;

        /// <summary>
        /// Theme Author
        /// </summary>
        public String Author;

        /// <summary>
        /// Description
        /// </summary>
        public String Description;

        /// <summary>
        /// FileName of theme.
        /// </summary>
        public String FileName;
    }
}
