/// <summary>
/// アクションスキル中のロールキャンセル. 受付時間中(isActive)にロールすると、エフェクトを出して
/// 回避するか、指定のアクションスキルへ切り替える.
/// </summary>
public class ActionSkillRollingCancel
{
	/// <summary>キャンセルした後にする事</summary>
	public enum ActionAfterSkillCancelType
	{
		Avoid,				// 回避
		PlayActionSkill,	// アクションスキルへ切り替え
	}

	/// <summary>キャンセル受付中</summary>
	public bool isActive = false;

	/// <summary>切り替え先のアクションID（切り替えない時は -1）</summary>
	public int changeActionId = -1;

	/// <summary>
	/// Effect to spawn on cancel; null means no effect, and Init clears it.
	/// </summary>
	private EffectGeneralModel.Param cancelEffectInfo = null;

	/// <summary>受付を終えて元に戻す</summary>
	public void Init()
	{
		// Resets all three fields, so the next skill starts with no cancel window, no switch
		// target and no effect.
		isActive = false;
		changeActionId = -1;
		cancelEffectInfo = null;
	}

	/// <summary>キャンセルした時に出すエフェクト</summary>
	public void SetCancelEffectInfo(EffectGeneralModel.Param effectInfo)
	{
		cancelEffectInfo = effectInfo;
	}

	/// <summary>キャンセルしたらこのアクションへ切り替える</summary>
	public void SetChangeActionInfo(int actionId)
	{
		changeActionId = actionId;
	}

	public ActionAfterSkillCancelType GetCancelAfterType()
	{
		// Any non-negative ID, 0 included, means switch; the -1 default means avoid.
		return (changeActionId >= 0) ? ActionAfterSkillCancelType.PlayActionSkill : ActionAfterSkillCancelType.Avoid;
	}

	/// <summary>キャンセルのエフェクトを出す</summary>
	public void PlayEffect()
	{
		// Does nothing when no effect is set or the EffectManager singleton is not valid.
		if (cancelEffectInfo != null && Singleton<EffectManager>.IsValid()) {
			Singleton<EffectManager>.I.Create(cancelEffectInfo);
		}
	}
}
