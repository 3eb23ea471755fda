/*
 * Combines several BlockParam instances: a status or dangerous attack is blocked when any
 * registered instance blocks it, and nothing is blocked while the list is empty.
 */
using System.Collections.Generic;

public class BlockParams
{
    private List<BlockParam> m_blockParamList = new List<BlockParam>(0);

    public void Add(BlockParam blockParam)
    {
        m_blockParamList.Add(blockParam);
    }

    /// <summary>
    /// Removes only the first matching instance.
    /// </summary>
    public void Remove(BlockParam blockParam)
    {
        m_blockParamList.Remove(blockParam);
    }

    public bool IsBlockStatus(Refer.Status statusId)
    {
        for (int i = 0; i < Util.Size(m_blockParamList); ++i)
        {
            if (m_blockParamList[i].IsBlockStatus(statusId))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsBlockDangerousAttack()
    {
        for (int i = 0; i < Util.Size(m_blockParamList); ++i)
        {
            if (m_blockParamList[i].IsBlockDangerousAttack())
            {
                return true;
            }
        }
        return false;
    }

}
