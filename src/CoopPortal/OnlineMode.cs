/*
 * Defines three online modes; None comes first, so it is the default value 0.
 */
using System;
namespace CoopPortal
{
    public enum OnlineMode
    {

        None,
        Follower,
        Random,
    }


}
