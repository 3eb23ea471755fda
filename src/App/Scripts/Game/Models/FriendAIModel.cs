using UnityEngine;

namespace FriendAI
{
	/// <summary>
	/// フレンドAIの権能・情報
	/// </summary>
	public class FriendAIModel
	{
		public enum AIType
		{
			Coop,        //協力
			AllPlayable, //全参戦
			Domination,  //支配
			Charisma,    //カリスマ（サモン）
		}

		protected Refer.WeaponType weaponType;
		public    int      AIId;

		/// <summary>
		/// インスタンス生成
		/// </summary>
		public FriendAIModel(Refer.WeaponType wepType, int id)
		{
			weaponType   = wepType;
			AIId     = id;
		}

		/// <summary>
		/// フレンドAIMasterDのplayableIDに設定する値のタイプを取得する
		/// </summary>
		public virtual AIType GetAIType()
		{
			return AIType.Coop;
		}

		/// <summary>
		/// AIIDの取得
		/// </summary>
		public string GetAIId(int id)
		{
			// Uses the overridden type, so each subclass sets the leading two digits.
			var aiType = (int) GetAIType();
			// Each part is zero-padded to two digits, so Domination (2) with weapon value 3 and id
			// 7 gives "020307". Values of 100 or more widen their part and shift the parts after
			// it.
			return aiType.ToString("00") + ((int) weaponType).ToString("00") + id.ToString("00");
		}
	}

	/// <summary>
	/// プレイアブルAIのデータを持つ
	/// </summary>
	public class PlayableAIModel : FriendAIModel
	{
		// プレイアブルAI情報
		protected QuestGenerateModel.PlayableAIInfo aiInfo;

		// プレイアブルAI情報
		public QuestGenerateModel.PlayableAIInfo AIInfo { get { return aiInfo; } }
        
		/// <summary>
		/// インスタンス生成
		/// </summary>
		public PlayableAIModel(Refer.WeaponType wepType, int id, QuestGenerateModel.PlayableAIInfo info) : base(wepType, id)
		{
			aiInfo = info;
		}
	}
	
	/// <summary>
	/// サモンAIのデータを持つ
	/// </summary>
	public class SummonAIModel : PlayableAIModel
	{
		/// <summary>
		/// インスタンス生成
		/// </summary>
		public SummonAIModel(QuestGenerateModel.PlayableAIInfo info) : base(Refer.WeaponType.None, 0, info)
		{
		}

		/// <summary>
		/// フレンドAI機能のタイプを取得
		/// </summary>
		/// <returns></returns>
		public override AIType GetAIType()
		{
			// Summon AI always passes weapon None and id 0 through its constructor, so only this
			// type prefix tells summons apart.
			return AIType.Charisma;
		}
	}
}
