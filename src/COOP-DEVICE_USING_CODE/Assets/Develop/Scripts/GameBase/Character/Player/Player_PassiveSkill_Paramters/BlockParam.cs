/*
 * Decides whether a character is protected from a given status, or from attacks while it uses an
 * action skill. Setup with a block list fills the category flags and extends the ignore list,
 * while the params overload adds explicit status ids. IsBlockStatus then applies the ignore list,
 * the explicit ids and the category flags in that order.
 */
using System.Collections.Generic;

public class BlockParam
{
    public enum BlockTarget
    {
        GOOD_STATUS,
        BAD_STATUS,
        STATUS_DOWN,
        DANGEROUS_ATTACK,
        MAX
    }

    private Character m_owner;
    /// <summary>
    /// One flag per BlockTarget, indexed by the enum value; all of them stay false unless the first
    /// Setup overload sets some.
    /// </summary>
    private bool[] m_blockList = new bool[(int)BlockTarget.MAX];
    private List<int> m_blockStatusIds = new List<int>();
    /// <summary>
    /// Status ids that are never blocked, checked before every other rule; each instance starts
    /// with this list and Setup can add to it.
    /// </summary>
    private List<int> m_ignoreBlockStatusIds = new List<int>()
    {
        49,
        48,
        54,
        50,
        101,
        109,
        110,
        112,
        111,
        116,
        117,
        129,
        130,
        153,
        182,
        206
    };

    /// <summary>
    /// Entry i of blockList enables flag i when positive, so the list may hold at most four
    /// entries. additionalSetting is split into '|' groups of comma-separated tokens; only groups
    /// whose first token is "status" are read, and their numeric tokens join the ignore list
    /// without duplicates. Example: "status,5,x,7" adds 5 and 7 and skips x.
    /// </summary>
    public void Setup(Character owner, List<int> blockList, string additionalSetting)
    {
        m_owner = owner;
        for (int i = 0; i < Util.Size(blockList); ++i)
        {
            if (blockList[i] > 0)
            {
                m_blockList[i] = true;
            }
        }

        string[] settingList = additionalSetting.Split('|');
        for (int i = 0; i < settingList.Length; ++i)
        {
            string[] split = settingList[i].Split(',');
            switch (split[0])
            {
                case "status":
                    int id;
                    for (int j = 1; j < split.Length; ++j)
                    {
                        if (int.TryParse(split[j], out id))
                        {
                            if (!m_ignoreBlockStatusIds.Contains(id))
                            {
                                m_ignoreBlockStatusIds.Add(id);
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Adds explicit ids only and sets neither the owner nor any category flag. Poison also adds id
    /// 288.
    /// </summary>
    public void Setup(Character owner, params Refer.Status[] statusIds)
    {
        for (int i = 0, n = statusIds.Length; i < n; ++i)
        {
            m_blockStatusIds.Add((int)statusIds[i]);
            
            if (statusIds[i] == Refer.Status.Poison)
            {
                m_blockStatusIds.Add(288);
            }
        }
    }

    /// <summary>
    /// Because the ignore list is checked first, an id on it stays unblocked even if it was also
    /// given explicitly. Statuses matching no explicit id fall back to the bad, down or good
    /// category flag.
    /// </summary>
    public bool IsBlockStatus(Refer.Status statusId)
    {
        for (int i = 0, n = m_ignoreBlockStatusIds.Count; i < n; ++i)
        {
            if (m_ignoreBlockStatusIds[i] == (int)statusId)
            {
                return false;
            }
        }

        for (int i = 0, n = m_blockStatusIds.Count; i < n; ++i)
        {
            if (m_blockStatusIds[i] == (int)statusId)
            {
                return true;
            }
        }

        if (Character.IsBlockedBadStatus(statusId))
        {
            return m_blockList[(int)BlockTarget.BAD_STATUS];
        }
        if (Character.IsDownStatus(statusId))
        {
            return m_blockList[(int)BlockTarget.STATUS_DOWN];
        }
        return m_blockList[(int)BlockTarget.GOOD_STATUS];
    }

    /// <summary>
    /// True only when the flag is set and the owner is currently in an action state whose skill is
    /// an action skill.
    /// </summary>
    public bool IsBlockDangerousAttack()
    {
        if (m_blockList[(int)BlockTarget.DANGEROUS_ATTACK])
        {
            CharacterStateAction stateAction = m_owner.StateContext.CurrentState as CharacterStateAction;
            if (stateAction != null)
            {
                return InGameUtility.IsActionSkill(stateAction.SkillId);
            }
        }
        return false;
    }
}
