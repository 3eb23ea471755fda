/*
 * Each tag is a distinct power of two, so several tags combine into one value with bitwise OR.
 */
using System;
namespace CoopPortal
{
    [Flags]
    public enum RoomTag
    {
        None = 0,
        Free = 1,
        Help = 2,
        Professional = 4,
        Replay = 8,
        Restriction = 16,
        Optimal = 32,
    }
}
