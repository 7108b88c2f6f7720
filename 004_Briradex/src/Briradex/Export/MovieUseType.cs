namespace Briradex.Export
{
    /// <summary>
    /// Movie.use Property value
    /// </summary>
    enum MovieUseType
    {
        /// <summary>
        /// Implicit values HD 0, SD 1, WEB 2, matching MovieOutputFor.
        /// </summary>
        HD,
        SD,
        WEB,
    }
}
