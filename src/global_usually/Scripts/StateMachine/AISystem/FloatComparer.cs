namespace AISystem
{
    /// <summary>
    /// There is no equality member; Greater is 0, so it is the default.
    /// </summary>
    public enum FloatComparer
    {
        /// <summary>
        /// より大きい
        /// </summary>
        Greater = 0,

        /// <summary>
        /// より小さい
        /// </summary>
        Less,

        /// <summary>
        /// 以上
        /// </summary>
        GreaterEqual,

        /// <summary>
        /// 以下
        /// </summary>
        LessEqual,
    }
}
