#region Helpers
public sealed class Helpers
{
    #region Fields
    private static RandomSource random = new RandomSource();
    #endregion
}
#endregion
