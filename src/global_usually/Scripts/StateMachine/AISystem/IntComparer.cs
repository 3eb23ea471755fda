namespace AISystem
{
    /// <summary>
    /// Equal is the default at 0; there is no GreaterEqual or LessEqual here.
    /// </summary>
    public enum IntComparer
    {
        /// <summary>
        /// 等しい
        /// </summary>
        Equal = 0,

        /// <summary>
        /// 等しくない
        /// </summary>
        NotEqual,

        /// <summary>
        /// より大きい
        /// </summary>
        Greater,

        /// <summary>
        /// より小さい
        /// </summary>
        Less,
    }
}
