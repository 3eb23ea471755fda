/*
 * Level-up dialog for a stage object that is paid for with event materials. OpenImpl waits for the
 * display info. InitParam then stores it and shows the label and image for the selected object.
 * UpdateEnoughEnhanceCost adds up the materials needed for every level between the current and the
 * target level and checks them against what the user holds. On confirm, RequestTradeItem sends the
 * trade, updates the current area's location data and passes the resulting special actions to the
 * base confirm handler.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_UseScoreEnhanceDialog : UI_EventObjectEnhanceDialog
{
	/// <summary>
	/// Zero-based slot for the selected object, taken from m_selectId, which starts at 1.
	/// </summary>
	int index;

	ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param m_stageObjectParam;

	[SerializeField]private List<GameObject> m_textLabels = new List<GameObject>();

	[SerializeField]private List<GameObject> m_images = new List<GameObject>();

	//DB変更前に表示対応する為、拡張位置調整用ポジションを用意する.
	[SerializeField]private List<Vector3> m_extendOffsetPosList = new List<Vector3>();

	protected override IEnumerator OpenImpl()
	{
		bool done = false;
		// The coroutine yields one frame at a time until the info request calls back.
		RequestDisplayInfo(() => { done = true; });
		while(!done)
		{
			yield return null;
		}
	}

	protected override void InitParam(ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param param)
	{
		Title = param.supplement.title;
		CurrentLevel = param.userEventStatusLv;
		MaxLevel = param.maxValue;

		m_stageObjectParam = param;

		index = m_selectId - 1;
		// A selected object with its own label slot shows that label and clears the text title;
		// otherwise the title comes from the server data.
		if (0 <= index && index < m_textLabels.Count)
		{
			m_textLabels[index].SetActive(true);
			this.LevelupTargetTitle = string.Empty;
		}
		else 
		{
			this.LevelupTargetTitle = param.supplement.displayParam;
		}

		if(0 <= index && index < m_images.Count)
		{
			m_images[index].SetActive(true);
		}

		// The current value is taken from the status entry for the current level and stays
		// unchanged if no entry has it.
		var item = m_stageObjectParam.stageObjectStatusList.Find(v => v.lv == this.CurrentLevel);
		if (item != null)
		{
			this.currentValue = item.val;
		}
	}

	protected override void UpdateWeaponParam()
	{
		base.UpdateWeaponParam();
		this.m_LabelCostItemNothing.gameObject.SetActive( !this.EnoughLevel );
	}

	protected override void UpdateEnoughEnhanceCost()
	{
		Dictionary<int, int> required = new Dictionary<int, int>(); // item_id => num

		// Levels above the current level up to the target are summed; from level 2 to 4, the costs
		// of levels 4 and 3 are added per material type.
		for(int i = this.TargetLevel; i > this.CurrentLevel; i--)
		{
			var enhance = m_stageObjectParam.shopTradeSourceList.Find(o => o.lv == i);

			if (enhance == null)
			{
				continue;
			}
			
			for(int j = 0; j < enhance.eventSourceList.Count; j++)
			{
				var item = enhance.eventSourceList[j];

				if (required.ContainsKey(item.type))
				{
					required[item.type] += item.num;
				}
				else
				{
					required.Add(item.type, item.num);
				}
			}
		}

		this.m_enoughMaterial = true;

		if (this.m_ViewCostItems != null)
		{
			var keyList = required.Keys.ToList();
			for( int i = 0 ; i < keyList.Count ; i++ )
			{
				// More material types than cost slots means the cost cannot be shown, so the
				// materials count as not enough.
				if (i >= this.m_ViewCostItems.Count)
				{
					this.m_enoughMaterial = false;
					break;
				}

				var userValue = m_stageObjectParam.userEventSourceList.Find( o => o.type == keyList[i] );
				int possession = 0;
				string materialName = string.Empty;
				if ( userValue != null )
				{
					possession = userValue.num;
					materialName = userValue.name;
				}
				// One slot short of materials makes the total false, since &= keeps false once it
				// is set.
				this.m_enoughMaterial &= this.m_ViewCostItems[i].UpdateViewUseScore(required[keyList[i]], possession);

				this.m_ViewCostItems[i].m_ObjRoot.gameObject.SetActive(true);
				this.m_ViewCostItems[i].SetTitleLabel( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_POCESSION ) + materialName );
			}
		}
	}

	protected override int GetTargetValue(int targetLv)
	{
		var item = m_stageObjectParam.stageObjectStatusList.Find(v => v.lv == targetLv);
		if (item != null)
		{
			return item.val;
		}
		// A level with no status entry has the value 0.
		return 0;
	}

	/// <summary>
	/// 決定ボタンを押した時
	/// </summary>
	protected override void OnDecideButton(int target, List<SpecialLocationActionParam> result)
	{	
		this.m_PlaceInfo.SetActive(false);

		// The base confirm handling runs only after the trade request has succeeded.
		RequestTradeItem( ( int i, List<SpecialLocationActionParam> x ) =>	{
			base.OnDecideButton( i, x );
		});
	}

	/// <summary>
	/// レベルを上げる
	/// </summary>
	void RequestTradeItem(Action<int, List<SpecialLocationActionParam>> onComplete)
	{
		string url = ObjectLevelModel.TradeItem.SendParam.URL;

		var param = new ObjectLevelModel.TradeItem.SendParam(
			GlobalDataManager.I.m_CurrentArea.areaId,
			m_selectId, 
			this.TargetLevel, 
			0,
			m_targetLocationId
		);

		Singleton<NetworkManager>.I.Request<ObjectLevelModel.TradeItem.SendParam, ObjectLevelModel.TradeItem.ReceiveParam>(url, param, ( ObjectLevelModel.TradeItem.ReceiveParam ret ) => {
			
			if ( ret.Error != global::App.Network.Error.None ) {

				// Yes sends the same request again with the same callback; No goes to the fatal
				// out-game scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					if ( sel == Dialog.Result.Yes ) {
						RequestTradeItem(onComplete);
					} else {
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				});
				return ;
			}


			// The returned dialog data replaces the cached entry for the target location in the
			// current area.
			int locationIndex = GlobalDataManager.I.m_CurrentArea.questList.locations.FindIndex( o => o.locationId == m_targetLocationId );
			GlobalDataManager.I.m_CurrentArea.questList.locations[ locationIndex ].locationDialogParam = ret.result.locationDialogParam;

			var result = ret.result.specialLocationActs;

			// A non-zero offset set for this slot replaces the effect position returned for the
			// target location.
			if ( this.m_extendOffsetPosList.Count >= index + 1 && this.m_extendOffsetPosList[index] != Vector3.zero ) {
				var special = result.Find ( o => o.locationId == m_targetLocationId );
				special.otherLocationEffectPosition = this.m_extendOffsetPosList[index];
			}
						
			Util.SafeInvoke( onComplete, m_targetLocationId, result );
			
		}, string.Empty );
	}
}
