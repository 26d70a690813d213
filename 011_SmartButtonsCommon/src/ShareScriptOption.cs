namespace SmartButtonsCommon
{
    /// <summary>
    /// Numeric values are part of the stored and transmitted format, so existing numbers must not
    /// change.
    /// </summary>
    public enum ShareScriptOption 
    {
        /// <summary>
        /// Default value of the enum, used when no option has been chosen.
        /// </summary>
        NotSelected = 0,
        DeepLink = 1,
        SecurityKey = 2,
        FenvatoStandardScript = 3,

        /// <summary>
        /// Sent by name as the share key of scripts shared with everyone (shareKey=Shared).
        /// </summary>
        Shared = 4
    }
}
