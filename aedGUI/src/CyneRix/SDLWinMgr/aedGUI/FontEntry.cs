using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
    /// <summary>
    /// Font structure containing pointer to font, font full path, name and point size.
    /// </summary>
    public struct aedFontEntry 
    {
        /// <summary>
        /// Full path to font object.
        /// </summary>
        public String FullPath;

        /// <summary>
        /// The name to associate with this font object.
        /// </summary>
        public String Name;

        /// <summary>
        /// The point size for this object.
        /// </summary>
        public Byte PointSize;

        /// <summary>
        /// Font Pointer object.
        /// </summary>
        public aedFont FontPointer;
    }
}
