/*
 * Shows the materials and gold a weapon customization needs and reports whether the player can
 * pay. Open stores the weapon and cost list, shows the player's gold and keeps the close callback.
 * It then calls Setup, which destroys old entries and builds one rune entry per item cost in a
 * five-column grid, loading each icon asynchronously. Setup also compares stock with the need and
 * sums the gold costs. Finally it stacks the material list, the locked-slot caution and the gold
 * row downward, adding up their heights to stretch the background from the baseline captured in
 * Awake.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class UI_WeaponCustomMaterialDetail : MonoBehaviour
{
	[SerializeField]
	private UISprite m_SpriteBG;
	[SerializeField]
	private UIButton m_ButtonOKNormal;
	[SerializeField]
	private UIButton m_ButtonOKDisable;

	[SerializeField]
	private UISprite m_SpriteMaterialTitle;
	[SerializeField]
	private UILabel m_LabelNeedGold;
	[SerializeField]
	private UILabel m_LabelHaveGold;
	[SerializeField]
	private UISprite m_SpriteGold;
	[SerializeField]
	private UILabel m_LabelLockedMessage;


	[SerializeField]
	protected UIPanel m_ListPanel;
	[SerializeField]
	protected UILabel m_ListPanelBG;
	[SerializeField]
	protected GameObject m_ListItemPrefab;


	/// <summary>
	/// Invoked with this panel and true from the OK buttons, and with false from any other button.
	/// </summary>
	private Action<UI_WeaponCustomMaterialDetail, bool> m_OnClose;
	private WeaponModel.Param m_Weapon;
	private List<WeaponCustomListModel.CustomCost> m_Costs;
	private bool m_IsEnoughCost = false;
	private bool m_IsEnoughGold = false;
	/// <summary>
	/// Replaced in Awake by the background's actual height; the position fields are captured there
	/// too.
	/// </summary>
	private int defaultHeight = 480;
	private Vector3 defaultGoldPos = new Vector3(-310.0f, -270.0f, 0.0f);
	private Vector3 defaultLockedMessagePos;
	protected List<UI_WeaponCustomMaterialDetailRune> m_ItemList = new List<UI_WeaponCustomMaterialDetailRune>();
	/// <summary>
	/// Holds zero-based slot indexes; the caution text shows them one-based.
	/// </summary>
	private List<int> m_LockedSlotIndex = new List<int>();
	private UnityEngine.Color stockStringColor = new UnityEngine.Color( 107f / 255f, 85f / 255f, 52f / 255f, 1 );


	public bool IsEnoughCost { get { return this.m_IsEnoughCost; } }
	public bool IsEnoughGold { get { return this.m_IsEnoughGold; } }


	/// <summary>
	/// Captures the prefab layout once, so each Setup offsets from the same baseline instead of
	/// from the last shifted positions.
	/// </summary>
	private void Awake()
	{
		this.defaultHeight = this.m_SpriteBG.height;
		this.defaultGoldPos = this.m_SpriteGold.transform.localPosition;
		this.defaultLockedMessagePos = this.m_LabelLockedMessage.transform.localPosition;
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(WeaponModel.Param weapon, List<WeaponCustomListModel.CustomCost> costs, Action<UI_WeaponCustomMaterialDetail, bool> onComplete = null)
	{
		this.m_Weapon = weapon;
		this.m_Costs = costs;

		// "#,0" groups thousands, so 12345 shows as 12,345 with the current culture's separator.
		this.m_LabelHaveGold.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");

		this.m_OnClose = onComplete;
		this.Setup();
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	private void Setup()
	{
		// Hides the icon until its texture loads; the callback checks v and v.rune because a later
		// Setup may have destroyed the entry by then.
		System.Action<UI_WeaponCustomMaterialDetailRune, WeaponCustomListModel.CustomCost> loadItemAsset = (v, cost) =>{

			v.gameObject.SetActive(true);
			v.rune.mainTexture = null;
			v.rune.gameObject.SetActive(false);

			Singleton<ResourceManager>.I.LoadAsyncRequest(ItemModel.GetImagePath(cost.id), this, asset =>{
				if ( v != null && v.rune != null )
				{
					v.rune.mainTexture = asset.asset as Texture2D;
					v.rune.gameObject.SetActive(true);
				}
			}, true);

		};
		// Clears earlier entries so repeated Open calls do not stack rune items.
		this.DestroyList();

		bool enoughItemCost = true;
		int cost_gold = 0;

		foreach (var costItem in this.m_Costs)
		{
			// Gold costs are only summed; any type other than Gold or Item is skipped.
			if (costItem.type == (int)WeaponCustomListModel.TypeIndex.Gold)
			{
				cost_gold += costItem.num;
				continue;
			}

			if (costItem.type != (int)WeaponCustomListModel.TypeIndex.Item)
			{
				continue;
			}

			var item = (GameObject)Instantiate(this.m_ListItemPrefab, this.transform.position, this.transform.rotation);
			var rune = item.GetComponent<UI_WeaponCustomMaterialDetailRune>();
			rune.transform.parent = this.m_ListPanel.transform;
			// For the seventh item (Count 6): x = (1 - 2) * 135 = -135 and y = 1 * -150 = -150, so
			// columns run from -270 to 270.
			rune.transform.localPosition = new Vector3(((this.m_ItemList.Count % 5) - 2.0f) * 135, (this.m_ItemList.Count / 5) * (-150), 0.0f);
			rune.transform.localScale = Vector3.one;

			loadItemAsset( rune, costItem );

			// Matches the first stock entry with the cost's id; if none is found, the stock counts
			// as 0.
			var holder = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find((ItemModel.Param i) => {
				return i.iId == costItem.id;
			});
			int stockNum = (holder == null) ? 0 : holder.num;

			rune.needNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), costItem.num);
			rune.stockNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_RUNE), stockNum);

			var colorTween = rune.stockNum.GetComponent<TweenColor>();
			// When stock is enough, the blinking tween and dark overlay are removed; otherwise the
			// stock text ping-pongs toward red and the item check fails.
			if (stockNum >= costItem.num)
			{
				Destroy(colorTween);
				rune.black.gameObject.SetActive(false);
				rune.stockNum.color = this.stockStringColor;
			}
			else
			{
				rune.black.gameObject.SetActive(true);
				if (colorTween == null)
				{
					colorTween = rune.stockNum.gameObject.AddComponent<TweenColor>();
				}
				colorTween.from = this.stockStringColor;
				colorTween.to = UnityEngine.Color.red;
				colorTween.style = UITweener.Style.PingPong;
				colorTween.duration = 1.0f;
				enoughItemCost = false;
			}

			this.m_ItemList.Add(rune);
		}

		this.ResetScrollView();

		this.m_IsEnoughCost = enoughItemCost;
		// Compares the summed gold with the player's gold at the time Setup runs.
		this.m_IsEnoughGold = (cost_gold <= Singleton<GlobalDataManager>.I.m_Player.status.gold);

		this.m_LabelNeedGold.text = cost_gold.ToString("#,0");
		if (!this.m_IsEnoughGold)
		{
			this.m_LabelNeedGold.color = UnityEngine.Color.red;
		}

		// Exactly one OK button is active, but both call StartCustom, so callers tell the cases
		// apart through IsEnoughCost and IsEnoughGold.
		this.m_ButtonOKNormal.gameObject.SetActive(this.m_IsEnoughCost && this.m_IsEnoughGold);
		this.m_ButtonOKDisable.gameObject.SetActive(!this.m_IsEnoughCost || !this.m_IsEnoughGold);

		// 伸ばす分の幅を計算
		float heightUp = 0.0f;
		// 素材
		bool displayedItemCost = this.m_ItemList.Count > 0;
		this.m_ListPanel.gameObject.SetActive(displayedItemCost);
		this.m_SpriteMaterialTitle.gameObject.SetActive(displayedItemCost);
		if (displayedItemCost)
		{
			// With a list height of 300 and a title height of 40, heightUp becomes 340 and the
			// caution text moves down by 340.
			heightUp += this.m_ListPanel.height + (float)this.m_SpriteMaterialTitle.height;
		}

		this.m_LockedSlotIndex.Clear();
		for( var i = 0; i < WeaponModel.Combine.SLOT_COUNT; i++ )
		{
			if( this.m_Weapon.Combine.IsLocked( i ) ) this.m_LockedSlotIndex.Add(i);
		}
		// ロック注意テキスト
		bool isShowLockMessage = this.m_LockedSlotIndex.Count > 0;
		this.m_LabelLockedMessage.transform.localPosition = this.defaultLockedMessagePos - new Vector3(0, heightUp, 0);
		this.m_LabelLockedMessage.gameObject.SetActive(isShowLockMessage);
		if( isShowLockMessage )
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_CUSTOM_SKILL);
			string delim = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COMMON_DBYTE_DOT);
			// Locked indexes 0 and 2 become "1" and "3", joined by the delimiter after the prefix
			// message.
			string lockSlotNums = message + String.Join( delim, m_LockedSlotIndex.Select((int idx) => (idx+1).ToString()).ToArray() );
			string caution = lockSlotNums + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SKILL_CHANGE_LOCK_CAUTION);
			this.m_LabelLockedMessage.text = caution;
			heightUp += this.m_LabelLockedMessage.height;
		}

		// 消費ゴールド
		bool displayedGoldCost = cost_gold > 0;
		// The gold row is placed below everything added so far; its own height counts only when it
		// is shown.
		this.m_SpriteGold.transform.localPosition = this.defaultGoldPos - new Vector3(0, heightUp, 0);
		this.m_SpriteGold.gameObject.SetActive(displayedGoldCost);
		if (displayedGoldCost)
		{
			heightUp += this.m_SpriteGold.height;
		}

		// 背景を伸ばす
		this.m_SpriteBG.height = this.defaultHeight + (int)heightUp;
	}

	private void Close()
	{
		if (this.m_OnClose != null) this.m_OnClose(this, false);
	}

	private void StartCustom()
	{
		if (this.m_OnClose != null) this.m_OnClose(this, true);
	}
	/// <summary>
	/// UIボタンイベント
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK Normal":
		// Both OK buttons start the customization, whether or not the costs are met.
		case "Button OK Disable": this.StartCustom(); break;
		// Any other button name closes the panel with false.
		default: this.Close(); break;
		}
	}

	private void ResetScrollView()
	{
		// Returns the list panel to its origin, then clamps and resets the scroll view.
		Util.ClearPanelScroll(this.m_ListPanel, Vector3.zero);
		var panelScrollView = this.m_ListPanel.GetComponent<UIScrollView>();
		panelScrollView.RestrictWithinBounds(true);
		panelScrollView.ResetPosition();
	}

	public void DestroyList()
	{
		foreach (var item in this.m_ItemList)
		{
			// Unity destroys these objects at the end of the frame, while the list is emptied at
			// once.
			GameObject.Destroy(item.gameObject);
		}
		this.m_ItemList.Clear();

		this.ResetScrollView();
	}
}
