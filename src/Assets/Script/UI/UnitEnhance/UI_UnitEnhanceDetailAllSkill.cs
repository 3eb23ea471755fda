/*
 * Builds the confirmation panel that unlocks every remaining skill on a unit's skill board with
 * one item, then sends the unlock request and refreshes the parent tree. Setup must run first. It
 * stores the parent tree, the unit and the tree items, flags each unlearned skill as selected and
 * gathers their distinct numbers into m_skillNos. It also writes the item counts, messages and a
 * summed list of gains. OnButtonOk sends those numbers with the item id once the favourite-update
 * request completes. On success it rewrites the shared items as learned, plays the level-up sound
 * and effect, and closes the panel through the parent menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ユニット強化_スキルボード詳細全開放
/// </summary>
public class UI_UnitEnhanceDetailAllSkill : MonoBehaviour
{
	#region パラメータ
	[SerializeField]
	protected UITexture m_itemImage;		//アイテム画像

	[SerializeField]
	protected UILabel m_prevItemNum;		//現在のアイテム数

	[SerializeField]
	protected UILabel m_nextItemNum;		//使用後のアイテム数

	[SerializeField]
	protected UILabel m_skillListMessage;	//開放予定のスキルリストメッセージ

	[SerializeField]
	protected UILabel m_confirmMessage;     //確認メッセージ

	[SerializeField]
	protected UILabel m_cautionMessage;     //注意メッセージ

	/// <summary>
	/// Owner tree; supplies the item id, help url value, menu, start item and card and unit data
	/// used after Setup.
	/// </summary>
	private UI_UnitEnhanceTree m_parent;
	private UnitModel.Param m_unit;
	/// <summary>
	/// Tree items passed to Setup; after a successful request every one is marked learned,
	/// including ones that were already learned.
	/// </summary>
	private List<UI_UnitEnhanceTreeItem> m_items;
	/// <summary>
	/// Distinct skill numbers chosen in Setup and sent as the request's nos; null until Setup runs.
	/// </summary>
	private List<int> m_skillNos;
	#endregion

	#region 初期化
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="unitEnhanceTree"></param>
	/// <param name="unit"></param>
	/// <param name="items"></param>
	public void Setup( UI_UnitEnhanceTree unitEnhanceTree, UnitModel.Param unit, List<UI_UnitEnhanceTreeItem> items )
    {
		this.m_parent = unitEnhanceTree;
		this.m_unit = unit;
		this.m_items = items;

		int useItemId = this.m_parent.m_allSkillOpenItemId;

		// First throws if the player's stock has no entry with the configured item id, so Setup
		// fails unless that item is held.
		ItemModel.Param param = Singleton<GlobalDataManager>.I.m_Player.stockItems.First(i => i.iId == useItemId);

		//アイテム数処理
		int stock = param.num;
		this.m_prevItemNum.text = stock.ToString();
		// Shows the count after one item is spent, matching the itemNum of 1 that the request
		// sends.
		this.m_nextItemNum.text = ( stock - 1 ).ToString();

		//確認メッセージ
		string confirmMessage = System.String.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SOULBOARD_CONFIRM_LV100_ITEM ), param.name );
		this.m_confirmMessage.text = confirmMessage;

		//注意メッセージ
		this.m_cautionMessage.text = unit.Card.love < unit.Card.loveMax
		                           ? Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SOULBOARD_CONFIRM_LV100_ITEM_CAUTION1 )
		                           : Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SOULBOARD_CONFIRM_LV100_ITEM_CAUTION2 );

		//使用アイテム画像
		SetupItemImage( param.GetLargeImagePath() );

		//開放予定スキルリストメッセージ
		List<UI_UnitEnhanceDetail.TotalCostItem> totalCostList = new List<UI_UnitEnhanceDetail.TotalCostItem>();
		List<int> skillNoList = new List<int>();

		// Picks the skills to unlock. Learned skills are skipped, and a skill number seen before
		// is counted once, so two items sharing no 7 yield one entry. Each chosen item is flagged
		// isSelect and adds one cost record.
		foreach( UI_UnitEnhanceTreeItem item in items )
		{
			SkillTreeListModel.Skill skill = item.m_Skill;

			//既にスキル習得済みだったら処理しない
			if( skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learned ) continue;

			//既に覚えるスキルをリストに追加していたら処理しない
			if( skillNoList.Contains( skill.no ) ) continue;

			item.isSelect = true;
			skillNoList.Add( skill.no );

			UI_UnitEnhanceDetail.TotalCostItem cost = new UI_UnitEnhanceDetail.TotalCostItem();
			cost.type				= skill.type;
			cost.effectType			= skill.effectType;
			cost.effectTypeName		= skill.effectTypeName;
			cost.baseVal			= skill.baseVal;

			totalCostList.Add( cost );
		}

		Dictionary<string, UI_UnitEnhanceDetail.TotalCostItemParam> totalCostDictionary = new Dictionary<string, UI_UnitEnhanceDetail.TotalCostItemParam>();
		List<string> totalCostItems = new List<string>();

		// Sums gains for types 1 to 3, grouped by type and effect type, with the first word of the
		// effect name as the label. For example, two type 1, effect 5 skills named "ATK Up" with
		// baseVal 10 and 20 become key "1+5", name "ATK", value 30. Other types are listed by
		// their full effect name.
		foreach( UI_UnitEnhanceDetail.TotalCostItem cost in totalCostList )
		{
			if( cost.type == 1 || cost.type == 2 || cost.type == 3 )
			{
				string key = cost.type + "+" + cost.effectType;

				if( totalCostDictionary.ContainsKey(key) == false )
				{
					UI_UnitEnhanceDetail.TotalCostItemParam param1 = new UI_UnitEnhanceDetail.TotalCostItemParam();

					string[] words = cost.effectTypeName.Split( ' ' );
					param1.name	= words[0];
					param1.value	= cost.baseVal;

					totalCostDictionary.Add( key, param1 );
				}
				else
				{
					totalCostDictionary[key].value += cost.baseVal;
				}
			}
			else
			{
				totalCostItems.Add( cost.effectTypeName );
			}
		}


		string message = string.Empty;
		int skillNum = skillNoList.Count;

		// The count prefix appears only for two or more skills; three skills give "3" followed by
		// the confirm text.
		if( skillNum >= 2 )
		{
			message += skillNum + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SOULBOARD_OPEN_QUESTION_CONFIRM );
		}

		foreach( KeyValuePair<string, UI_UnitEnhanceDetail.TotalCostItemParam> kvp in totalCostDictionary )
		{
			// A separator goes before each entry only once the message is non-empty, so a single
			// skill with one gain has no leading separator.
			if( message != string.Empty )	message += Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SOULBOARD_MULTI_OPEN_QUESTION_BR );

			string signString = string.Empty;
			// Zero and positive totals get an explicit plus; negative totals already carry their
			// minus sign from the number's text.
			if( kvp.Value.value >= 0 )		signString = "+";


			message += kvp.Value.name + " " + signString + kvp.Value.value;
		}

		// Non-summed entries are sorted so their order does not follow the order of the tree
		// items.
		totalCostItems.Sort();
		foreach( string word in totalCostItems )
		{
			if( message != string.Empty )	message += Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SOULBOARD_MULTI_OPEN_QUESTION_BR );

			message += word;
		}

		// The assembled list is inserted into the question template.
		string questionMessage = System.String.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SOULBOARD_GET_PARAM_QUESTION ), message );

		this.m_skillListMessage.text = questionMessage;
		this.m_skillNos = skillNoList;
	}

	/// <summary>
	/// アイテム画像をセットアップ
	/// </summary>
	/// <param name="path"></param>
	private void SetupItemImage( string path )
	{
		// Loads the large item icon asynchronously. On a load error the player is asked to retry:
		// Yes reloads the same path, and any other answer moves the game to the fatal scene.
		Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) =>
		{
			if( asset.Error != App.Network.Error.None )
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, asset.Error, ( Dialog.Result sel ) =>
				{
					if( sel == Dialog.Result.Yes )
					{
						this.SetupItemImage( path );
					}
					else
					{
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				} );
				return;
			}

			// Stops if this component was destroyed while loading, since a destroyed Unity object
			// compares as false.
			if( !this ) return;

			Texture2D icon = asset.asset as Texture2D;
			this.m_itemImage.mainTexture = icon;

		}, true, false, true );
	}
	#endregion

	#region イベント

	protected void OnHelp(GameObject button)
	{
		// The help page address is built by GlobalDataManager from the parent's help url value.
		string url = GlobalDataManager.GetNotificationUrl( this.m_parent.m_allSkillOpenItemHelpUrl );
		Singleton<NotificationManager>.I.Open( url, null );
	}

	protected void OnButtonOk( GameObject button )
	{
		// Both guards show the same already-unlocked dialog and send nothing: a level 100 unit, or
		// no unlearned skill found in Setup.
		if( m_unit.Level == 100 )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SOULBOARD_OPEN_RELEASED_ALREADY ) );
			return;
		}

		if( this.m_skillNos.Count <= 0 )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SOULBOARD_OPEN_RELEASED_ALREADY ) );
			return;
		}

		// FrontalCollider stays set while the request is in flight. It is cleared on success, or
		// after the error dialog is closed.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// The unlock request is built and sent only from this callback, so it follows the
		// favourite-update request.
		Singleton<OutGameManager>.I.RequestCardUpdateFavorite( () =>
		{
			SkillTreeLearnAllSkillSendParam sendParam = new SkillTreeLearnAllSkillSendParam();
			sendParam.nos = m_skillNos.ToArray();
			sendParam.ucId = this.m_unit.ucId;
			sendParam.itemId = this.m_parent.m_allSkillOpenItemId;
			sendParam.itemNum = 1;

			Singleton<NetworkManager>.I.Request<SkillTreeLearnAllSkillSendParam, SkillTreeLearnSkillModel>( SkillTreeLearnSkillModel.URLALL, sendParam, ( ret ) =>
			{
				if( ret.Error == App.Network.Error.None )
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					// The learned state and the parent's views are rewritten before the effect
					// plays and before the panel closes.
					this.UpdateLearnSkill( ret );

					this.PlayLevelUpEffect();

					m_parent.m_Menu.CloseDetailAllSkill();
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, ( Dialog.Result r ) =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					} );
				}
			}, string.Empty );
		} );
    }

	/// <summary>
	/// レベルアップ演出
	/// </summary>
	private void PlayLevelUpEffect()
	{
		Singleton<SoundManager>.I.Play( SoundManager.SE.soul_open, false, 0f );
		Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Levelup, false );
		Singleton<SoundManager>.I.PlayVoice( this.m_unit.Card.cId, SoundManager.VoiceType.Compose );

		// The effect is created on the parent's start item; if creation returns null, only the
		// sounds and the logo play.
		EffectController effectController = Singleton<EffectManager>.I.Create( EffectManager.OutGameEffect.LevelUp, this.m_parent.m_StartItem.transform );

		if( effectController != null )
		{
			//3DEffectレイヤを設定
			Transform[] children = effectController.GetComponentsInChildren<Transform>();
			// GetComponentsInChildren includes the root, so the effect object and every child move
			// to the "3DEffect" layer.
			for( int i = 0; i< children.Length; ++i )
			{
				children[i].gameObject.layer = LayerMask.NameToLayer( "3DEffect" );
			}

			// Resets the local transform so the effect sits at the start item's origin with unit
			// scale and no rotation.
			effectController.Parent = this.m_parent.m_StartItem.transform;        // 親を変更
			effectController.LocalPosition = Vector3.zero;
			effectController.LocalScale = Vector3.one;
			effectController.LocalRotation = Quaternion.identity;
		}

		this.m_parent.m_Menu.PlayLevelUpLogo();
	}

	/// <summary>
	/// スキル上書き
	/// </summary>
	/// <param name="ret"></param>
	private void UpdateLearnSkill( SkillTreeLearnSkillModel ret )
	{
		//全てのアイテムを習得済みに書き換え
		foreach( UI_UnitEnhanceTreeItem item in this.m_items )
		{
			// Marks every stored item learned, not only the selected ones, before the parent
			// applies the server result.
			item.m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
		}

		// In order, the parent applies the response, the menu gets the card detail and unit, the
		// whole tree redraws and the full-open button is refreshed.
		this.m_parent.UpdateLearnSkill( ret );
		this.m_parent.m_Menu.SetUnit( this.m_parent.m_CardDetail, this.m_parent.m_Unit );
		this.m_parent.UpdateViewAll();

		this.m_parent.m_Menu.SetFullOpenButton();
	}


	protected void OnButtonCancel( GameObject button )
	{
		// Closes without spending the item; the isSelect flags set in Setup are left as they are.
		this.m_parent.m_Menu.CloseDetailAllSkill();
	}
	#endregion
}
