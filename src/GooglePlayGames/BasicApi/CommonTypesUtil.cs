namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Utility methods for <see cref="GooglePlayGames.BasicApi.CommonTypes"/>.
    /// </summary>
    public class CommonTypesUtil
    {
#region Public APIs

        /// <summary>
        /// Tells whether a <see cref="GooglePlayGames.BasicApi.ResponseStatus"/> denotes success.
        /// </summary>
        ///
        /// <returns>True if the status is a success status.</returns>
        ///
        /// <param name="status">Status code to check</param>
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            // Only positive ResponseStatus values count as success. Zero and negative values are
            // failures.
            return status > 0;
        }
#endregion
    }
}
