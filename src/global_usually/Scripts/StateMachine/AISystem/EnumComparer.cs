namespace AISystem
{
    /// <summary>
    /// Equal is 0 and therefore the default for an unset comparer.
    /// </summary>
    public enum EnumComparer
    {
        /// <summary>
        /// 等しい
        /// </summary>
        Equal = 0,

        /// <summary>
        /// 等しくない
        /// </summary>
        NotEqual,
    }
}
