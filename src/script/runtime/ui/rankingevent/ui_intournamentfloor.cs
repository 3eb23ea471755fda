/*
 * Shows the current tower floor as a "battle_font_" sprite, swapping it only when
 * TowerAttackFloorLevel differs from the last value shown, which starts at 0.
 */
using UnityEngine;

public class UI_InGameTournamentFloor : MonoBehaviour
{
    [SerializeField] exSprite m_CurrentFloor;
    [SerializeField] exSprite m_TotalFloor;

    int m_PrevFloor;


    void Update()
    {
        if(!Singleton<InGameManager>.IsValid())
        {
            return;
        }

        if(Singleton<InGameManager>.I.TowerAttackFloorLevel != m_PrevFloor)
        {
            m_PrevFloor = Singleton<InGameManager>.I.TowerAttackFloorLevel;
            UI_Util.ChangeExSprite(m_CurrentFloor, "battle_font_" + m_PrevFloor);
        }
    }
}
