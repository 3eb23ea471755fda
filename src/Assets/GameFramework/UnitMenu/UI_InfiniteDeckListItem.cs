/*
 * A party-list entry for the infinite dungeon, built on UI_DeckListItem. Awake creates one hidden
 * unit menu per entry. Open fills the leader-skill labels, reuses or creates a unit list item and
 * a restriction overlay for each hand unit, removes surplus items when the deck has shrunk, and
 * shows or hides the helper item. Clicking a unit opens that menu, wired to the public action
 * fields, or opens a detail view for rental cards. Each overlay's mode comes from the quest
 * restriction, the stamina limit and the challenge-card check, and may be applied only after a
 * heart tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//
// パーティリスト表示アイテム
//	class StageChoicesParty
//
public class UI_InfiniteDeckListItem : UI_DeckListItem
{
    #region [メンバ変数]
    private UI_UnitMenu m_UnitMenu;
    private UnitStatusEditController m_UnitEdit;

    #endregion

    #region [Action]
    /// <summary>
    /// The click handler copies these into the unit menu each time it runs, so changes made after
    /// Open still reach the next click.
    /// </summary>
    public System.Action<UI_UnitMenu> OnOpenWeaponEdit = null;
    public System.Action<UI_UnitMenu, int> OnOpenAccessoryEdit = null;
    public System.Action<UI_UnitMenu> OnOpenTree = null;
    public System.Action<UI_UnitMenu> OnCloseUnitMenu = null;
    public System.Action OnClickExBoardChange = null;
    public System.Action OnClickCostumeChange = null;//コスチュームチェンジ
    public System.Action OnComplteClassChange = null;
    public System.Action<UnitModel.Param> OnLoadEquipmentSet = null;
    #endregion

    public UI_UnitMenu UnitMenu
    {
        get { return m_UnitMenu; }
        set { m_UnitMenu = value; }
    }

    protected DeckModel.Param m_deckModel;

    /// <summary>
    /// Kept parallel to m_HandUnitListItems by index: Open reads m_RestrictItems[i] whenever i is
    /// below the item count, so both lists must always change together.
    /// </summary>
    protected List<UI_InfiniteRestrictItem> m_RestrictItems = new List<UI_InfiniteRestrictItem>(); // しばらく保持するでー

    public DeckModel.Param CurrentDeck
    {
        get { return m_deckModel; }
    }

    #region [MonoBehaviourメソッド]
    /// <summary>
    /// The unit menu is built once, parented under this entry and kept inactive until a unit is
    /// clicked.
    /// </summary>
    protected virtual void Awake()
    {
        GameObject go = (GameObject)GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_UnitMenu" ) );
        go.transform.parent     = transform;
        go.transform.localScale = Vector3.one;
        // 残ったボタンを一番うえに持ってくるようにするると問題が発生してしまったので、
        //  こいつはちょっと上に持ってくる
        // 　変な定数.が使用されているのは、パーティ編成のボタン部分の調整と合致させるため。
        //  Start 時点で余計なボタンが生成されてしまう兼ね合いで、ここで調整してしまう
        go.transform.position    = new Vector3( 0, 263, 0 );
        m_UnitMenu               = go.GetComponent<UI_UnitMenu>();
        m_UnitMenu.gameObject.SetActive( false );
    }
    #endregion

    //
    //  オープン	
    //
    public void Open( DeckModel.Param deck, InfiniteTopModel.Param param, HelperInfo helperInfo, GameObject unitDetailParent, bool isNothingFlag, bool isTween, bool _isChallenge = true  )
    {
        // A null deck leaves everything as it was, including the previous deck reference.
        if ( deck == null )
        {
            return;
        }

        m_deckModel = deck;

        // 小隊詳細
        System.Action<UI_UnitListItem> unitInfoAction = (UI_UnitListItem item) =>
            {
                if ( Singleton<GlobalDataManager>.I.m_IsBackFromDungeon ) // 撤退した場合からは何もしない
                {
                    return;
                }

                // レンタルカードは見れません
                if ( item.m_Unit.IsRentalCard )
                {
                    // Rental cards never reach the edit menu; they open the plain detail view with
                    // no callback.
                    Singleton<OutGameManager>.I.Menu.OpenUnitDetail( item.m_Unit, null, 0 );
                    return;
                }

                // The callbacks are rebound on every click because the menu instance is shared by
                // all units of this entry.
                m_UnitMenu.m_OnClickWeaponChange = OnOpenWeaponEdit;
                m_UnitMenu.m_OnClickAccessoryChange = OnOpenAccessoryEdit;
                m_UnitMenu.m_OnClickShowEnhanceTree = OnOpenTree;
                m_UnitMenu.m_OnClickExBoardChange = OnClickExBoardChange;
                m_UnitMenu.m_OnClickCostumeChange = OnClickCostumeChange;
                m_UnitMenu.m_OnCompleteAdvanceJob = OnComplteClassChange;
                m_UnitMenu.m_OnLoadEquipmentSet = OnLoadEquipmentSet;
                m_UnitMenu.m_OnClose = OnCloseUnitMenu;
                
                m_UnitMenu.Open( item.m_Unit, true, true ,false , false);
                Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0f);
                // Set after Open, so this handler, which refreshes the player's current deck, is
                // in place before the menu is shown.
                m_UnitMenu.m_OnClickUnit = () =>
                {
					PlayerModel.RefreshDeck(Singleton<GlobalDataManager>.I.m_Player,Singleton<GlobalDataManager>.I.m_Player.CurrentDeck);
                };
				
                m_UnitMenu.gameObject.SetActive( true );
            };

        //
        // リーダーが設定されているならリーダーのスキルをセット
        //
        UnitModel.Param leader = deck.HandLeaderUnit;
        // With no hand leader both labels are cleared, so no skill text is left over from an
        // earlier deck.
        if ( leader != null )
        {
            m_LeaderSkillName.text = leader.Card.LeaderSkillName;
            m_LeaderSkillDescription.text = leader.Card.LeaderSkillDescription;
        }
        else
        {
            m_LeaderSkillName.text           = string.Empty;
            m_LeaderSkillDescription.text    = string.Empty;
        }

        //
        // ハンドユニット
        //
        for ( int i = 0; i < deck.HandUnits.Count; i++ )
        {
            UnitModel.Param unit = deck.HandUnits[i];
            UI_UnitListItem unitListItem = null;
            UI_InfiniteRestrictItem restrictItem = null;
            // Past the existing items a new item is made only if a parent slot exists at this
            // index. Otherwise unitListItem and restrictItem stay null and the unit is shown with
            // no item or overlay.
            if ( i >= m_HandUnitListItems.Count )
            {
                if ( i < m_HandUnitListItemParents.Count )
                {
                    // ハンドユニット
                    GameObject unitListItemObject = (GameObject)GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_UnitListItem" ) );
                    unitListItemObject.transform.parent = m_HandUnitListItemParents[i].transform;
                    unitListItemObject.transform.localScale    = Vector3.one;
                    unitListItemObject.transform.localPosition = Vector3.zero;
                    unitListItem = unitListItemObject.GetComponent<UI_UnitListItem>();
                    unitListItem.SetRareDiable();

                    m_HandUnitListItems.Add( unitListItem );

                    // The overlay is bound to the item's transform and to its "Root/Sprite elm"
                    // sprite, then given this unit's data.
                    UISprite elementSprite = unitListItemObject.transform.FindChild( "Root/Sprite elm" ).GetComponent<UISprite>();
                    GameObject restrictItemObject = (GameObject)GameObject.Instantiate( Resources.Load( "UI/Prefabs/InfiniteDungeon/UI_InfiniteRestrictItem" ) );
                    restrictItem = restrictItemObject.GetComponent<UI_InfiniteRestrictItem>();
                    restrictItem.Setup( unitListItemObject.transform, elementSprite );
                    restrictItem.UpdateUnitData( unit );
                  
                    m_RestrictItems.Add( restrictItem );
                }
            }
            else
            {
                // Reuse path: the existing item and overlay at the same index are refreshed with
                // the new unit.
                unitListItem = m_HandUnitListItems[i];
                restrictItem = m_RestrictItems[i];
                restrictItem.UpdateUnitData( unit );
            }
            if ( unitListItem != null )
            {
                unitListItem.Open( unit, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null, QuestModel.Param.TrialNpcIconType.NORMAL, false, 0 );

                unitListItem.m_OnClick = unitInfoAction;
            }

            // クエスト制限アイコンセット

            // クエスト制限
            QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
			bool restrictStaminaLess=false;
			bool restrictQuest=false;
			
            // A null restrict or a MainType of zero skips both the unit check and the
            // weapon-attribute icon.
            if (quest.restrict != null && quest.restrict.MainType > 0)
            {
                if (quest.restrict.IsUnitRestricted(unit, deck)) {
					restrictQuest=true;
				}
                
                // 属性違い制限の場合
                if (unitListItem != null)
                {
                    // isForce is true when the quest uses the different-weapon-attribute
                    // restriction; it is passed with the weapon's attribute to the icon.
                    bool isForce = quest.restrict.IsSelectRestrictType(QuestRestrict.RestrictMainType.DIFF_WEAPON_ATTRIBUTE);
                    unitListItem.SetupWeaponAttributeIcon((int)unit.Weapon.WeaponAttribute, isForce);
                }
            }
			
            // スタミナ制限による制限なら	
            bool isStaminaFree = param.IsStaminaFree();
            {

                // A unit is stamina-limited only when param lists its ucId and stamina is not free
                // for this run.
                if ( param.IsContinasLimitUnit( unit.ucId ) && !isStaminaFree ) {
					restrictStaminaLess=true;
				}
            }
			
			if (restrictItem!=null){
				// Priority order: a quest restriction wins over the stamina limit, which wins over
				// the challenge highlight. A unit that is both quest-restricted and
				// stamina-limited shows DEFAULT_LIMIT and is greyed.
				System.Action action=()=>{
					// アイコンを表示
					if (restrictQuest)
					{
						restrictItem.SwitchMode ( UI_InfiniteRestrictItem.Mode.DEFAULT_LIMIT, isStaminaFree );
					}
					else if ( restrictStaminaLess )
					{
						restrictItem.SwitchMode ( UI_InfiniteRestrictItem.Mode.STAMINA_LIMIT, isStaminaFree );
					}
					else
					{
						// The best-condition mode needs both a challenge card and _isChallenge
						// left true; otherwise the mode is NONE.
						if(param.IsChallengeCard(unit.Card) && _isChallenge != false) {
							restrictItem.SwitchMode ( UI_InfiniteRestrictItem.Mode.BEST_CONDITION, isStaminaFree );

						} else {
							restrictItem.SwitchMode ( UI_InfiniteRestrictItem.Mode.NONE, isStaminaFree );
						}
					}
					// グレー化チェック
					unitListItem.SetColorEnable( !restrictStaminaLess && !restrictQuest );
				};
				
				if (isTween)
				{
					// With tweening, the action is handed to RequestHeartReduceTween with
					// Stamina+50 instead of running now; without it, the mode is applied at once.
					restrictItem.RequestHeartReduceTween(unit.Stamina+50, action );
				}
				else
				{
					action.Invoke();
				}
			}

        }


        //
        // ハンドユニットが減ったら要素を削除
        //
        if ( m_HandUnitListItems.Count > deck.HandUnits.Count )
        {
            // With 5 items and 3 hand units, items 3 and 4 are destroyed and RemoveRange(3, 2) is
            // applied to both lists.
            var nowCount = deck.HandUnits.Count;
            var actCount = m_HandUnitListItems.Count;

            for ( var i = nowCount ; i < actCount ; i++ )
            {
                GameObject.Destroy( m_HandUnitListItems[i].gameObject );
            }
            m_HandUnitListItems.RemoveRange( nowCount, actCount - nowCount );
            m_RestrictItems.RemoveRange( nowCount, actCount - nowCount );
        }

        //
        // フレンドユニット(ヘルパー)
        //
        if ( helperInfo != null )
        {
            // 助っ人情報の非表示
            if ( m_ObjIconNoHelper != null )
            {
                // A helper is present, so the no-helper icon is hidden.
                m_ObjIconNoHelper.SetActive( false );
            }

            // 助っ人ユニットアイテム
            if ( m_FriendUnitListItems == null )
            {
                // The helper item is created once and only reactivated on later calls.
                GameObject helperItem = (GameObject)GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_UnitListItem" ) );
                helperItem.transform.parent        = m_FriendUnitListItemParents.transform;
                helperItem.transform.localScale    = Vector3.one;
                helperItem.transform.localPosition = Vector3.zero;

                m_FriendUnitListItems = helperItem.GetComponent<UI_UnitListItem>();
            }
            else
            {
                m_FriendUnitListItems.gameObject.SetActive( true );
            }

            m_FriendUnitListItems.Open( helperInfo.Unit, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null, QuestModel.Param.TrialNpcIconType.NORMAL, false, 0 );

            // Helper clicks use the same handler, including the rental-card check.
            m_FriendUnitListItems.m_OnClick = unitInfoAction;
        }
        else
        {
            // 助っ人情報の表示
            if ( m_ObjIconNoHelper != null )
            {
                m_ObjIconNoHelper.SetActive( true );
            }

            // 助っ人ユニットの非表示
            if ( m_FriendUnitListItems != null )
            {
                // With no helper, the item is hidden rather than destroyed so a later Open can
                // reuse it.
                m_FriendUnitListItems.gameObject.SetActive( false );
            }
        }
    }
}
