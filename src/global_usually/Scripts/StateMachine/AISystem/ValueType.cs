using System;

namespace AISystem
{
    /// <summary>
    /// The name clashes with System.ValueType; qualify it where both namespaces are imported.
    /// </summary>
    public enum ValueType
    {
        /// <summary>
        /// 値
        /// </summary>
        Value = 0,

        /// <summary>
        /// 割合
        /// </summary>
        Rate,
    }
}
