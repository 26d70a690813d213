namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.QuialityCheck
{
    /// <summary>
    /// Quality check State Types. Used to identify when a quality check is auto fixable or not.
    /// </summary>
    public enum QualityCheckState
    {
        /// <summary>
        /// The undefined value.
        /// </summary>
        Undefined = -1,

        /// <summary>
        /// The success.
        /// </summary>
        Success = 0,

        /// <summary>
        /// The optional fixable state.
        /// </summary>
        OptionalFixable = 1,

        /// <summary>
        /// The optional unfixable state.
        /// </summary>
        OptionalUnfixable = 2,

        /// <summary>
        /// The mandatory fixable state.
        /// </summary>
        MandatoryFixable = 3,

        /// <summary>
        /// The mandatory unfixable state.
        /// </summary>
        MandatoryUnfixable = 4
    }
}
