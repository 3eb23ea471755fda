/*
 * A LogHandler subclass whose Emit checks a record's level against the thresholds 30 and 40.
 */
using UnityEngine;

public class UnityConsoleHandler : LogHandler
{
    public UnityConsoleHandler ()
        : base ()
    {
    }

    protected override void Emit (LogRecord record)
    {

        if (record.level < 30)
        {
        }
        else if (record.level < 40)
        {
        }
    }
}
