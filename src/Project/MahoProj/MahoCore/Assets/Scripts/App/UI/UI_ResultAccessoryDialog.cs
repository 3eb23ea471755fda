/*
 * Shows a detail dialog for one accessory. Awake caches widgets by their hierarchy paths,
 * including the three passive-skill rows. Open then copies the accessory's three skill slots into
 * the rows and stacks them, sets the name and sell price, loads the icon asynchronously and scales
 * the dialog in. Pressing "Button Sell" passes through an optional rarity warning and a
 * confirmation before a sell request, whose reply either updates the player's gold, stock and
 * decks or shows an error with a retry. Close scales the dialog out, makes the background clear
 * and invokes the callback given to Open, while the icon is released only in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_ResultAccessoryDialog : MonoBehaviour
{
	/// <summary>
	/// Number of passive-skill rows looked up in Awake, found as "Passive Skill 1" to "Passive
	/// Skill 3".
	/// </summary>
	private const int PASSIVE_SKILL_MAX = 3; // 最大数3つ

	private GameObject m_DialogObj = null;
	private UISprite m_SpriteBGColider = null;
	private UITexture m_TextureAccessory = null;
	private UILabel m_LabelAccessoryName = null;
	private UILabel m_LabelSellPrice = null;
	/// <summary>
	/// Set by Open and read later by the sell flow; ProcessCheckRare treats null as not rare.
	/// </summary>
	private AccessoryModel.Param m_Accessory;

	private System.Action m_OnClose;
	/// <summary>
	/// Empty means no icon is held; UnloadIconTexture checks this before releasing.
	/// </summary>
	private string m_IconPath = string.Empty;
	
	private List<UI_WeaponSkillDetailItem> m_ListPassiveSkills = new List<UI_WeaponSkillDetailItem>();
	/// <summary>
	/// Rebuilt on every Open with one entry per skill slot, in the same order as the rows.
	/// </summary>
	private List<UI_WeaponSkillDetail.Skill> m_Skills = new List<UI_WeaponSkillDetail.Skill>();

	public void Awake()
	{
		var root = gameObject.transform;
		
		// オブジェクト
		m_DialogObj = root.FindChild("Anchor").gameObject;
		m_SpriteBGColider = root.FindChild("Sprite BG Collider Dialog").GetComponent<UISprite>();
		m_TextureAccessory = root.FindChild("Anchor/Sprite Accessory").GetComponent<UITexture>();
		m_LabelAccessoryName = root.FindChild("Anchor/Anchor Dialog/Accessory Name/Boarder/Label Name").GetComponent< UILabel >();
		m_LabelSellPrice = root.FindChild("Anchor/Anchor Dialog/Sale Gold Counter/Sprite Sale Gold BG/Label Sale Gold Title/Label Sale Gold Value").GetComponent< UILabel >();
		
		// スキル群
		m_ListPassiveSkills.Clear();
		for (int i = 0; i < PASSIVE_SKILL_MAX; ++i)
		{
			// Row names are one-based, so i = 0 finds "Passive Skill 1".
			m_ListPassiveSkills.Add(root.FindChild("Anchor/Anchor Dialog/ItemsRoot/Passive Skill " + (i + 1).ToString()).GetComponent<UI_WeaponSkillDetailItem>());
			// Rows start with null data; Open later calls Setup again with real skill data and
			// false.
			m_ListPassiveSkills[i].Setup( null, true );					// スキル設定
		}
	}

	public void OnDestroy()
	{
		UnloadIconTexture();
	}

	/// <summary>
	/// onClose runs from Close, which is also reached after a sale or a server refusal.
	/// </summary>
	public void Open( AccessoryModel.Param accessory, System.Action onClose )
	{
		m_OnClose = onClose;
		m_Accessory = accessory;

		// スキル
		m_Skills.Clear();
		
		// The three blocks copy slots 1, 2 and 3 the same way, and all three are added whatever
		// they hold, so every row receives data.
		var skillInfo1 = new UI_WeaponSkillDetail.Skill();
		skillInfo1.Type = m_Accessory.sType1;
		skillInfo1.Id = m_Accessory.sId1;
		skillInfo1.Name = m_Accessory.sName1;
		skillInfo1.Desc = m_Accessory.sDesc1;
		skillInfo1.ColorType = m_Accessory.sDType1;
		skillInfo1.AdvancedJobLevel = m_Accessory.sAdvancedJobLevel1;
		skillInfo1.MainGroup = m_Accessory.sMainGroup1;
		m_Skills.Add( skillInfo1 );
		
		var skillInfo2 = new UI_WeaponSkillDetail.Skill();
		skillInfo2.Type = m_Accessory.sType2;
		skillInfo2.Id = m_Accessory.sId2;
		skillInfo2.Name = m_Accessory.sName2;
		skillInfo2.Desc = m_Accessory.sDesc2;
		skillInfo2.ColorType = m_Accessory.sDType2;
		skillInfo2.AdvancedJobLevel = m_Accessory.sAdvancedJobLevel2;
		skillInfo2.MainGroup = m_Accessory.sMainGroup2;
		m_Skills.Add( skillInfo2 );
		
		var skillInfo3 = new UI_WeaponSkillDetail.Skill();
		skillInfo3.Type = m_Accessory.sType3;
		skillInfo3.Id = (int)m_Accessory.sId3;
		skillInfo3.Name = m_Accessory.sName3;
		skillInfo3.Desc = m_Accessory.sDesc3;
		skillInfo3.ColorType = m_Accessory.sDType3;
		skillInfo3.AdvancedJobLevel = m_Accessory.sAdvancedJobLevel3;
		skillInfo3.MainGroup = m_Accessory.sMainGroup3;
		m_Skills.Add( skillInfo3 );

		// Has to run after m_Skills is rebuilt, because it reads that list to fill and place the
		// rows.
		SetupAccessorySkillDetailItems();

		// パラメータ
		SetupAccessoryInfo(accessory);
		
		// アイテム画像
		m_IconPath = m_Accessory.GetImagePath();
		// The load is registered with this component as owner, and UnloadIconTexture passes the
		// same path and owner back; the texture is assigned only when the load completes.
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_IconPath, this, (asset) =>
		{
			m_TextureAccessory.mainTexture = (asset.asset as Texture2D);
		}, true, false, true);

		// ScaleFrom zero grows the dialog to its current local scale over 0.5 seconds.
		iTween.ScaleFrom( m_DialogObj, iTween.Hash( "scale", Vector3.zero, "isLocal", true, "time", 0.5f, "delay", 0.0f, "oncomplete", new System.Action( () => {} ) ) );
	}

	public void Close()
	{
		// Shrinks the dialog to zero over 0.25 seconds; the lines below run at once, without
		// waiting for the animation.
		iTween.ScaleTo( m_DialogObj, iTween.Hash( "scale", Vector3.zero, "isLocal", true, "time", 0.25f, "delay", 0.0f, "oncomplete", new System.Action( () => {} ) ) );

		// Makes the background sprite fully transparent.
		m_SpriteBGColider.color = Color.clear;

		if ( m_OnClose != null )
		{
			m_OnClose();
		}
	}

	private void SetupAccessoryInfo(AccessoryModel.Param accessory)
	{
		// アクセサリー名 
		m_LabelAccessoryName.text = accessory.name;

		// 売却価格
		SetupSellPrice(accessory.sMoney);
	}

	/// <summary>
	/// 売却価格を設定する.
	/// </summary>
	protected void SetupSellPrice (int money)
	{
		// For example, money 1200 gives "1200 G".
		this.m_LabelSellPrice.text = string.Format("{0} G", money);
	}

	/// <summary>
	/// Acts on the pressed object's name; names other than the two cases do nothing.
	/// </summary>
	private void OnButton( GameObject buttonObj )
	{
		switch ( buttonObj.name )
		{
		case "Button Own":
			Close();
			break;

		case "Button Sell":
		{
			// 売却しますか
			System.Action act = () => {
			  // 売却確認
			  var message = string.Format(Singleton<MessageManager>.I.GetMessage (Message.Common_msg.ACCESSORY_SELL_CONFIRM), this.m_Accessory.name, this.m_Accessory.sMoney);
			  // A No answer returns without selling; any other answer builds a request holding
			  // this single accessory.
			  Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result sel) => {
			    if (Dialog.Result.No == sel)
			    {
			      return; // いいえを選んだら、何もしない
			    }
			    
			    // 確認ダイアログ : はいをおしたら、売却処理
			    var sendParam = new DeckSellAccessorySendParam ();
			    var sellAccessories = new List< AccessoryModel.Param > ();
			    sellAccessories.Add (this.m_Accessory);
			    sendParam.SetMaterialUaIds (sellAccessories, 0);
			    
			    // 売却処理
			    this.RequestAccessorySell (sendParam);
			  }, false);
			};
			// レア、激レアの場合の売却確認
			ProcessCheckRare (act);
			break;
		}
		}
	}

	private void UnloadIconTexture()
	{
		// Resetting the path below makes a second call do nothing.
		if ( m_IconPath != string.Empty )
		{
			m_TextureAccessory.mainTexture = null;
			Singleton<ResourceManager>.I.Unload(m_IconPath, this);
			m_IconPath = string.Empty;
		}
	}

	/// <summary>
	/// アクセサリー売却リクエストを送信
	/// </summary>
	/// <param name="sendParam">パラメータ群</param>
	private void RequestAccessorySell (DeckSellAccessorySendParam sendParam)
	{
		// Blocks input while the request is pending; success clears it at once, the two refusal
		// errors clear it when their dialog closes, and a retry keeps it on while resending.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request <DeckSellAccessorySendParam, DeckSellAccessoryModel> (DeckSellAccessoryModel.URL, sendParam, ((ret) =>
		{
			switch (ret.Error)
			{
				case App.Network.Error.None:
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		
						// プレイヤー更新
						Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
						Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
						Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
			
						// SE
						Singleton<SoundManager>.I.Play (SoundManager.SE.sell, false, 0f);
		
						// レポート
						string reportMessage = string.Empty;
						string accessoryName = m_Accessory.name;
						reportMessage =
							string.Format(
								Singleton<MessageManager>.I.GetMessage (Message.Common_msg.ACCESSORY_SELL_REPORT),
								accessoryName, ret.result.sellMoney);
		
						// OKを押したら、ダイアログを閉じる
						Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, reportMessage, (Dialog.Result s) => {
							Close();
						}, false);
					}
					break;
					
				// サーバー判定により終了する場合
				case App.Network.Error.ERR_DECK_EMPTY_WEAPON_ID:
				// These two errors end the flow with no retry: show the error, then unblock input
				// and close.
				case App.Network.Error.ERR_DECK_NOT_SELL_WEAPON:
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, (Dialog.Result s) => {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Close();
						} );
					}
					break;
					
				default: // リトライ
					{
						// Yes resends the same sendParam through this method; any other answer
						// unblocks input and moves to the Fatal out-game scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (Dialog.Result s) => {
							
							if( s == Dialog.Result.Yes )
							{
								RequestAccessorySell( sendParam );
							}
							else
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								
								// 全ての処理をリセットしゲームを終了させる
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						} );
					}
					break;
			}
		}), string.Empty);
	}

	/// <summary>
	/// レアリティが3　以上なら、警告メッセージを出す
	/// メッセージがない場合は、oncompleteをそのまま実行
	/// </summary>
	private void ProcessCheckRare( System.Action oncomplete)
	{
		// A null accessory or rar below 3 runs oncomplete straight away; for example, rar 2 skips
		// the warning and rar 3 shows it.
		if (m_Accessory == null) {
			oncomplete ();
			return;
		}
		if (m_Accessory.rar < 3) {
			oncomplete ();
			return;
		}

		// 確認ダイアログ
		var message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.ACCESSORY_WARN_SELL_RARE);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result sel) => {
			if (Dialog.Result.No == sel)
			{
				return; // いいえを選んだら、何もしない
			}
			oncomplete();
		}, false);

	}
	private void SetupAccessorySkillDetailItems()
	{
		// Skills beyond the row count are ignored, and a null row is skipped.
		int count = m_Skills.Count;		// スキルセットを回す
		for (var i = 0; i < count; ++i)
		{
			var data = m_Skills[i];
			if (m_ListPassiveSkills.Count > i)
			{
				var item = m_ListPassiveSkills[i];
				if (item != null)
				{
					item.gameObject.SetActive(true);
					item.Setup(data, false);
				}
			}
		}
		
		// 背景の比でパッシブ群のサイズを調整する
		int passiveItemLm = 160;
		int itemSpace = 0;
		int itemCount = 0;
		m_ListPassiveSkills.ForEach( x =>
		                            {
			if (x != null && x.gameObject.activeSelf)
			{
				itemSpace += x.ItemHeight;
				itemCount++;
			}
		});
		
		// Only active rows count; when they are taller than 160 in total, space turns negative and
		// the rows overlap.
		int space = (passiveItemLm - itemSpace) / itemCount;
		int n = 0;
		foreach (var item in m_ListPassiveSkills)
		{
			if (item != null && item.gameObject.activeSelf)
			{
				// Each active row sits n units below the first one, and n grows by that row's
				// height plus the gap.
				item.transform.localPosition = Vector3.down * n;
				n = n + item.ItemHeight + space;
			}
		}
	}
}
