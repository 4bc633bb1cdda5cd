using System;

namespace CyneRix.SDLWinMgr.aedGUI
{
    /// <summary>
    /// Shared constant values to share between the various widgets.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// How much cell padding widgets should add, use sparingly.
        /// </summary>
        public const short CellPadding = 3;

        /// <summary>
        /// How much to pad tab handle caption from border's right and left-most area.
        /// </summary>
        public const Int32 TabHandleCaptionPadding = 16;

        /// <summary>
        /// Whereever DateTime object is used to go to and from strings...
        /// </summary>
        public const String DateTimeFormat = "yyyy-MM-dd HH:mm:ss tt";

        /// <summary>
        /// Configurable default height for specified controls.
        /// </summary>
        public const short DefaultControlHeight = 18;

        /// <summary>
        /// MenuBar constant values for padding around text and separators.
        /// </summary>
        public const short MenuBarHorizontalPadding = 8;
        /// <summary>
        /// This is applied above and below menu text. It equals CellPadding now, but the two are
        /// separate constants and can be changed independently.
        /// </summary>
        public const short MenuBarVerticalPadding = 3;

        /// <summary>
        /// TitleBar Height Constant
        /// </summary>
        public const short TitleBarHeight = 20;

        /// <summary>
        /// Constants for draw progress bars method for aedButtonMenu.
        /// </summary>
        public const short ProgressBarBlockSize = 5;
        /// <summary>
        /// Each block advances 7 pixels: 5 for the block plus 2 of padding. This value must stay
        /// larger than ProgressBarBlockSize, or blocks will touch or overlap.
        /// </summary>
        public const short ProgressBarBlockWithPaddingSize = 7;

        /// <summary>
        /// Special width settings for widgets
        /// </summary>
        public const Int32 WidgetTakeOverParentSize = -1;

        /// <summary>
        /// Special center settings for widget's to use SettingType.UseWidgetHeightCentered
        /// </summary>
        public const Int32 WidgetCenterParent = -2;

        /// <summary>
        /// Special anchor settings for anchoring based on other edge or position of parent.
        /// </summary>
        public const Int32 WidgetAnchorParentOtherEdge = -3;
    }
}
