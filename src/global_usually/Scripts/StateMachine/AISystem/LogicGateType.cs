/*
 * Gate types for combining checks; And is zero, so it is the default.
 */
namespace AISystem
{
    public enum LogicGateType
    {
        And = 0,
        or,
    }
}
