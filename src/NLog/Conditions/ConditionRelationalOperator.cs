namespace NLog.Conditions
{
    /// <summary>
    /// Relational (==, !=, &lt;, &gt;, &lt;=,
    /// 		>=) condition expression.
    /// </summary>
    internal enum ConditionRelationalOperator
    {
        // Note: we don't need Unknown type as the parser is guaranteed to always return
        // one of specified operations.

        /// <summary>
        /// ==
        /// </summary>
        Equal,

        /// <summary>
        /// !=
        /// </summary>
        NotEqual,

        /// <summary>
        /// &lt;
        /// </summary>
        Less,

        /// <summary>
        /// &gt;
        /// </summary>
        Greater,

        /// <summary>
        /// &lt;=
        /// </summary>
        LessOrEqual,

        /// <summary>
        /// &gt;=
        /// </summary>
        GreaterOrEqual,
    }
}
