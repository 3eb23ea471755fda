using System.Collections.Generic;

/// <summary>
/// ボード状態取得
/// </summary>
public class ExBoardInfoModel : BaseModel
{	/// <summary>
	/// 送信
	/// </summary>
	public class SendParam
	{
		/// <summary>
		/// Sent as a decimal string. "0" matches the unset id used by ExBoardModel.Param.
		/// </summary>
		public string ufId = "0";
	}
	
	/// <summary>
	/// 受信
	/// </summary>
	public class Param
	{
		public int skillCnt;
		public List<SkillTreeListModel.Skill> skillTree = new List<SkillTreeListModel.Skill>();
	}
	
	public const string URL = "ajax/fragment/info";
	public Param result = new Param();
}
