/*
 * Models a scene timing log: one request sends a batch of entries, each with a type id, a
 * millisecond count and free string values. SkipResponse is fixed to true.
 */
using System.Collections.Generic;

public class TimeMeasurementLogModel : BaseModel
{
    public static string URL = "ajax/log/scene";

    public override bool SkipResponse
    {
        get
        {
            return true;
        }
    }

    public class Request
    {
        /// <summary>
        /// Starts empty, so entries can be added without first creating the list.
        /// </summary>
        public List<Log> logs = new List<Log>();
    }

    public class Log
    {
        public int typeId;
        public int msec;
        public List<string> values = new List<string>();
    }

    /// <summary>
    /// Values count from 0 with None, so Register is 1, and Max is last.
    /// </summary>
    public enum TypeId
    {
        None,
        Register,
        QuestTop,
        Party,
        Town,
        CoopPortal,
        Gacha,
        CoopRoom,
        CoopQuest,
        SingleQuest,
        EventList,
        EventQuest,
        QuestResult,
        Coop2Result,
        DungeonResult,
        DungeonQuest,
        Max,

    }
}
