/// <summary>
/// 危険度の数え手（危険度タイムアタック）
/// </summary>
public interface IDangerousRiskCounter
{
	/// <summary>いまの危険度</summary>
	float GetDegreeOfRisk();

	/// <summary>危険度の段階が変わった時</summary>
	void OnChangeRisk(QuestGenerateModel.DangerousInfo.RiskData riskData);
}
