/*
 * Shared layout values: the image and audio folders resolved to absolute paths once, NoIndex (-1)
 * for no card or selection, and the top margin and vertical card spacing in pixels that
 * RedrawStack uses.
 */
using CyneRix.SDLWinMgr;

#region Layout
public sealed class Layout
{
    #region - Paths -
    public static readonly string ImagePath = Utils.GetAbsoluteFilePath(StringResourceLoader.LoadString(1966440452));
    public static readonly string AudioPath = Utils.GetAbsoluteFilePath(StringResourceLoader.LoadString(1966440487));
    #endregion

    #region - Dimensions -
    public static int NoIndex = -1;
    public static int TopMargin = 40;
    public static int CardSpacing = 30;
    #endregion
}
#endregion
