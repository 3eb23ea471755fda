/*
 * Describes a friend AI of the Domination kind, which adds the AIController it drives to the
 * weapon type, id and playable info kept by its base. Because GetAIType reports Domination, the
 * base GetAIId builds ids that begin with "02".
 */
using UnityEngine;
using AISystem;
using FriendAI;

namespace FriendAI
{
	/// <summary>
	/// 支配度フレンドAIの権能・情報
	/// </summary>
	public class DirectiveAIModel : PlayableAIModel
	{
		public enum IdType
		{
			Follow = 0,
			Defend = 1
		}

		AIController aiController;
        
		public AIController AIController{ get { return aiController; } }

		/// <summary>
		/// インスタンス生成
		/// </summary>
		public DirectiveAIModel(Refer.WeaponType wepType, int id, QuestGenerateModel.PlayableAIInfo info, AISystem.AIController c) : base(wepType, id, info)
		{
			aiController = c;
		}

		/// <summary>
		/// フレンドAIMasterDのplayableIDに設定する値のタイプを取得する
		/// </summary>
		public override AIType GetAIType()
		{
			return AIType.Domination;
		}

		/// <summary>
		/// 『アクティブ』状態アイコン・テクスチャ名を取得する
		/// </summary>
		public string GetActiveIconName()
		{
			// The AIId is padded to three digits, so id 7 gives "ingame_icon_ai_on_007". Ids of
			// 1000 or more print all their digits.
			return "ingame_icon_ai_on_" + AIId.ToString("000");
		}
        
		/// <summary>
		/// 『無効』状態アイコン・テクスチャ名を取得する
		/// </summary>
		public string GetDeactiveIconName()
		{
			return "ingame_icon_ai_off_" + AIId.ToString("000");
		}

		/// <summary>
		/// アクティブアイコン時の背面（ベース）アイコン・テクスチャ名を取得する
		/// </summary>
		public string GetBaseIconName()
		{
			return "ingame_icon_ai_base_" + AIId.ToString("000");
		}
	}
}
