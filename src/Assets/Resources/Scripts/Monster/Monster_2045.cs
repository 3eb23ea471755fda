/*
 * Core monster whose hit and targeting state follow the Monster_2044 modes. ModeChange works only
 * when IsOriginal or IsStandalone is true. It picks the Scatter skill for Core and the Gather
 * skill for any other mode, then enters a MonsterStateModeChange. OnModeChange then records the
 * mode and enables hits and targeting only in Core.
 */
using UnityEngine;

/// <summary>
/// 自爆コア（COREゴーレム Monster_2044 の中にいるコア）.
/// ゴーレムがコア形態になると飛び出して攻撃を受けるようになり、通常形態に戻ると中へ戻る.
/// </summary>
public class Monster_2045 : Monster
{
	// エネミーの行動タイプ
	public enum ActionSlot
	{
		Scatter,	// 飛び出す（コア形態へ）
		Gather,		// 戻る（通常形態へ）
		Max,
	}

	// メインのコア（これが倒れるとゴーレムも倒れる）
	[SerializeField]
	private bool isMainBody = false;

	private Monster_2044.Mode modeType = Monster_2044.Mode.Normal;

	public bool IsMainBody
	{
		get { return isMainBody; }
	}

	/// <summary>
	/// 形態変化
	/// </summary>
	public void ModeChange(int mode)
	{
		if (!IsOriginal && !IsStandalone) return;

		// modeType changes only in OnModeChange, so this check compares against the last applied
		// mode.
		if ((int)modeType == mode) return;

		ActionSlot slot = ((Monster_2044.Mode)mode == Monster_2044.Mode.Core) ? ActionSlot.Scatter : ActionSlot.Gather;
		int skillId = GetEnemySkillId((int)slot);

		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(mode, skillId);
		StateContext.SetState(state, true);
	}

	public override void OnModeChange(int id)
	{
		modeType = (Monster_2044.Mode)id;

		switch (modeType)
		{
		case Monster_2044.Mode.Core:
			// 外に出ている間だけ攻撃を受ける
			SetHitMode(true);
			IsTargetable = true;
			break;
		case Monster_2044.Mode.Normal:
			SetHitMode(false);
			IsTargetable = false;
			break;
		}
	}
}
