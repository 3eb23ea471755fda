/*
 * Identifies a skill node by board and node number, and sends item ids as strings.
 */
using System.Collections.Generic;

public class GuildSkillTreeApplySendParam
{
    public int boardNo;
    public int no;
    public List<string> itemIds = new List<string>();
}
