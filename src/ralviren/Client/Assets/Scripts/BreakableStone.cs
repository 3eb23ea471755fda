using UnityEngine;
using ItemDefine = Message.Item.Define;
using ProgramDefine = Message.Define;
using MsgStageScript = Message.StageScript;
using ObjectData = Message.StageScript.ObjectData;

public class BreakableStone : BreakableObjectBase
{
    #region オーバーライド
    public override void PlayBreakEffect()
    {
    }
    public override void PlayBreakSE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.statue,false);
    }

    #endregion オーバーライド
}
