/*
 * Extends Building with references to its button and arrow objects, a helper created on first use
 * that hides the building's balloons, and handlers that run after a level-up or build completion.
 * UpdateData first writes the finished state into the building's Info. It then copies the server
 * result into the global player data and overwrites the player's building entry that has the same
 * ubId, and finally refreshes the town view. The two effect methods create an effect parented to
 * this building and play it only when one was created.
 */
using UnityEngine;

public partial class Building
{
	[SerializeField]
	protected GameObject buttonObject = null;	// 建物のボタン
	[SerializeField]
	protected GameObject arrowObject = null;	// 建物の矢印

	public GameObject ButtonObject {
		get{ return this.buttonObject; }
	}
	public GameObject ArrowObject {
		get{ return this.arrowObject; }
	}

	public bool pressedLevelupButton = false;	// レベルアップボタンが押されたか

	[SerializeField]
	protected Vector3 loveSupportBalloonPosition = new Vector3(0f, 3f, 0f);	// キャラ画像吹き出しの位置(ローカル)
	public Vector3 LoveSupportBalloonPosition {
		get{ return this.loveSupportBalloonPosition; }
	}

	private AppealBalloon m_AppealBalloon = null;
	public AppealBalloon appealBalloon {
		// Created on first access and reused after that, so every caller shares one AppealBalloon
		// bound to this building.
		get{ return this.m_AppealBalloon ?? (this.m_AppealBalloon = new AppealBalloon(this)); }
	}

	/// <summary>
	/// 建物上の吹き出し(アピール)をまとめて扱う
	/// </summary>
	public class AppealBalloon
	{
		private Building m_Owner;

		public AppealBalloon(Building owner)
		{
			m_Owner = owner;
		}

		/// <summary>
		/// 吹き出しを消す (immediate: フェードせずにすぐ消す)
		/// </summary>
		public void PlayOff(System.Action onComplete, bool immediate)
		{
			// Any of the owner's balloons may be null and is then skipped. Only the mission
			// balloon's object is deactivated outright when immediate is true, while balloonBase
			// is deactivated in every case.
			if (null != m_Owner.townMissionBalloon)
			{
				m_Owner.townMissionBalloon.Show(false);
				if (immediate)
					m_Owner.townMissionBalloonObject.SetActive(false);
			}
			if (null != m_Owner.exploreBalloon)
				m_Owner.exploreBalloon.Show(false);
			if (null != m_Owner.tradeBalloon)
				m_Owner.tradeBalloon.Show(false);
			if (null != m_Owner.balloonBase)
				m_Owner.balloonBase.gameObject.SetActive(false);

			// onComplete runs synchronously, right after the hide calls return.
			if (onComplete != null)
				onComplete();
		}
	}

	/// <summary>
	/// レベルアップ＆建築完了の結果で建物と所持データを更新する
	/// </summary>
	public void UpdateData(BuildingLevelUpAndCompleteModel.Param source)
	{
		// Info is updated first because it is the object copied into the player's building list
		// below.
		this.Info.bLevel = this.Level;
		// Stores the remaining build time as a zero TimeSpan string, "00:00:00".
		this.Info.buildRestTime = System.TimeSpan.Zero.ToString();
		this.isStartup = false;	// 完成したので建設中ではない（通信中に立てた印を下ろす）
		this.ProductionValue = 0;
		this.ResetProductionTime();

		var player = Singleton<GlobalDataManager>.I.m_Player;
		player.status = source.userStatus;
		player.addParameter = source.addParameter;
		player.town.regionId = source.regionId;

		// 建物データ更新
		int listIndex = player.town.userCityBuildingArr.FindIndex(o => o.ubId == this.Info.ubId);
		player.town.userCityBuildingArr[listIndex].Copy(this.Info);

		// The refresh comes last so the town view reads player data that is already updated.
		Singleton<TownManager>.I.RefreshTownInfo();
	}

	/// <summary>
	/// キャンペーン期間が終わっていたらブーストフラグを落とす
	/// </summary>
	public void OnCheckCampaign()
	{
		var town = Singleton<GlobalDataManager>.I.m_Player.town;
		// The flag is only ever cleared here; it is left unchanged while the campaign boost is
		// still active.
		if (!town.IsCampaignBoost())
			town.boostCampaignFlag = false;
	}

	/// <summary>
	/// レベルアップ演出
	/// </summary>
	public void PlayLevelupEffect()
	{
		// Create may return null, and then nothing is played.
		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.LevelUp, this.transform);
		if (null != effect)
			effect.PlayDefault();
	}

	/// <summary>
	/// キャラレベルアップ演出後のポイント獲得
	/// </summary>
	public void GetPointOnCharaLevelup()
	{
		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.TownGetJewel, this.transform);
		if (null != effect)
			effect.PlayDefault();

		// Unlike PlayLevelupEffect, this also refreshes the town info after the effect starts.
		Singleton<TownManager>.I.RefreshTownInfo();
	}
}
