namespace SmartButtons.Models
{
    /// <summary>
    /// NOT_FOUND is 0, so a default value means no operator was parsed.
    /// </summary>
    public enum LogicalOperator
    {
        /// <summary>
        ///     This symbol means that the condition was not found.
        /// </summary>
        NOT_FOUND,

        /// <summary>
        ///     Specific symbol for the "or" expression. Identifier for "or" expression.
        /// </summary>
        OR, // "or"

        /// <summary>
        ///     Specific symbol for the "and" expression. Identifier for "and" expression.
        /// </summary>
        AND,
    }
}
