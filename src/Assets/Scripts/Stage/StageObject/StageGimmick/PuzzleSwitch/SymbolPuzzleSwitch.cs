/*
 * Handles a symbol puzzle switch: LogicChange sends Alpha, Beta or Gamma to the matching change
 * method, OnLogicChange then blocks targeting and attacks, and OnCompleteRotate allows them again.
 */
using UnityEngine;

public class SymbolPuzzleSwitch : PuzzleSwitchBase
{
    protected override void LogicChange(SymbolType type)
    {
        // While the flags are off, every symbol is ignored until OnCompleteRotate sets them back.
        // Symbol values other than the three cases do nothing.
        if (!IsAttackable)
        {
            return;
        }
        switch (type)
        {
            case SymbolType.Alpha:
            {
                ChangeToAlpha();
                break;
            }
            case SymbolType.Beta:
            {
                ChangeToBeta();
                break;
            }
            case SymbolType.Gamma:
            {
                ChangeToGamma();
                break;
            }
        }
    }

    protected override void OnLogicChange()
    {
        IsTargetable = false;
        IsAttackable = false;
    }

    private void OnCompleteRotate()
    {
        IsTargetable = true;
        IsAttackable = true;
    }
}
