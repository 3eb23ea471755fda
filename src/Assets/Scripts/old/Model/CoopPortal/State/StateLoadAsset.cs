/*
 * On entry this state requests the portal prefab plus campaign icon assets. It returns itself
 * until the load callback picks the next state: StateError if the load reports any error,
 * otherwise StateBootMainState.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// Prefabロードステートクラス
	/// </summary>
	public class StateLoadAsset : StateBase
	{
		private StateBase m_NextState;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">親クラスのインスタンス</param>
		public StateLoadAsset(ModelManager owner)
			: base(owner)
		{
		}

		/// <summary>
		/// このステートのタグを返す帝
		/// </summary>
		public override int GetID()
		{
			return (int)CoopStateId.LoadAsset;
		}

		/// <summary>
		/// ステートの開始処理
		/// </summary>
		/// <param name="prev_state">直前のステートクラス</param>
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);

			this.LoadAssets();
		}

		/// <summary>
		/// 次のステートを返す
		/// </summary>
		protected override IState GetNextState()
		{
			if (this.m_NextState == null)
			{
				return this;
			}

			return this.m_NextState;
		}

		/// <summary>
		/// ポータルに必要なアセットをロード
		/// </summary>
		private void LoadAssets()
		{
			List<string> assetList = new List<string>();
			assetList.Add("OutGame/Portal/Portal_v2.prefab");
			// With no quests, only the portal prefab is requested.
			assetList.AddRange(this.GetCampaignIconPathList());

			ResourceManager.I.LoadAsyncRequest(assetList, this.m_Owner, asset =>
			{
				// Any error other than None leads to StateError, whose GetNextState returns null.
				if (asset.Error != App.Network.Error.None)
				{
					this.m_NextState = new StateError(this.m_Owner);
					return;
				}

				this.m_NextState = new StateBootMainState(this.m_Owner);
			}, true, false, true);
		}

		/// <summary>
		/// キャンペーンアイコンのパスリストを取得
		/// </summary>
		/// <returns>キャンペーンアイコンのパスリスト</returns>
		private string[] GetCampaignIconPathList()
		{
			if (!this.m_Owner.HasQuest)
			{
				return new string[0];
			}

			// Quests with empty icon names are skipped. Distinct drops repeated paths, so an icon
			// shared by several quests is requested once.
			string[] paths =
				this.m_Owner.QuestList
					.Where(q => !string.IsNullOrEmpty(q.CampaignIconName))
					.Select(q => AssetModel.CoopQuest.GetCampaignIconAssetPath(q.CampaignIconName))
					.Distinct()
					.ToArray();

			return paths;
		}
	}
}
