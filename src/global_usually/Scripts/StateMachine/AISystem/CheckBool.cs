namespace AISystem
{
    /// <summary>
    /// Always is 0, so an unset CheckBool defaults to ignoring the check.
    /// </summary>
    public enum CheckBool
    {
        /// <summary>
        /// 判定無視
        /// </summary>
        Always = 0,

        /// <summary>
        /// False
        /// </summary>
        False,

        /// <summary>
        /// True
        /// </summary>
        True,
    }
}
