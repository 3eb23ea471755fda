/*
 * Builds the skill-tree detail popup for a unit. It totals the soul, material and crystal cost of
 * the chosen skills or of an extra-board slot, and lays out one cell per material in a five-column
 * scrolling grid. Cells where stock falls short get a black overlay and a red-pulsing count, and
 * the normal OK button is enabled only when nothing is short. Each setup method follows the same
 * sequence: compute a TotalCost, write the soul labels, rebuild itemList through DestroyList, then
 * size bg and place the buttons. Open slides the panel up to bg.height, so a setup must run first.
 * Close slides it back, and OnButton routes taps to m_OnClick or m_Close.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AbilityModel = SkillTreeListModel.Ability;
using ItemParam = ItemModel.Param;
using LearnCost = SkillTreeListModel.Skill.LearnCost;

public partial class UI_UnitEnhanceDetail : MonoBehaviour
{
	/// <summary>
	/// Its height is written by every setup method and is later used by Open as the target local y,
	/// so the slide distance follows the number of material rows.
	/// </summary>
	[SerializeField]
	private UISprite bg;
	/// <summary>
	/// Every setup method hides this collider's object; OnButton still treats a tap on an object
	/// named BG Collider as a close request.
	/// </summary>
	[SerializeField]
	private Collider m_BgCollider;
	/// <summary>
	/// OnButton recognises the two OK buttons only by the GameObject names Button OK Normal and
	/// Button OK Crystal.
	/// </summary>
	[SerializeField]
	private UIButton m_ButtonOKNormal;
	[SerializeField]
	private CrystalUseButton m_ButtonOKCrystal;
	/// <summary>
	/// The text and colour come from the status-message helpers; learned skills and the Level 100
	/// case then override the colour with a dark green.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelStatusMessage;
	[SerializeField]
	private UILabel m_LabelCostSoul;
	[SerializeField]
	private UILabel m_LabelStockSoul;
	/// <summary>
	/// Its top and bottom anchors are switched between the compact layout (40/97) and the full
	/// layout (173/230) together with listPanel's bottom anchor.
	/// </summary>
	[SerializeField]
    private UISprite m_SoulBGL;
	/// <summary>
	/// Exactly one of these two title sprites is active: the learn sprite for both skill setups,
	/// the release sprite for SetupReleseExBoard.
	/// </summary>
	[SerializeField]
	private UISprite m_SpriteLernText;
	[SerializeField]
	private UISprite m_SpriteReleseText;
	/// <summary>
	/// Rune cells are parented to this panel, and the UIScrollView on it is reset by
	/// ResetScrollView after every rebuild.
	/// </summary>
	[SerializeField]
	protected UIPanel listPanel;

	[SerializeField]
    protected UILabel listPanelBG;
	[SerializeField]
	protected GameObject listItemPrefab;

	public GameObject backColliderObj;
	
	public UIPanel panel;

	/// <summary>
	/// Returns the live list rather than a copy; DestroyList empties it and destroys its objects.
	/// </summary>
	public List<UI_UnitEnhanceDetailRune> ItemList
	{
		get { return itemList; }
	}

	/// <summary>
	/// A cell's index here decides its grid slot, and the final Count decides the background
	/// height, so the list must be emptied before each rebuild.
	/// </summary>
	protected List<UI_UnitEnhanceDetailRune> itemList = new List<UI_UnitEnhanceDetailRune>();
	
	public UISprite Bg
    {
		get { return bg; }
    }

	public Collider BgCollider
    {
		get { return m_BgCollider; }
    }

	/// <summary>
	/// Passed to m_OnClick to tell which OK button was tapped.
	/// </summary>
	public enum ResultType
	{
		Normal,
		Crystal
	}
	
	/// <summary>
	/// Set to true only when the open tween completes, so a Close call during the opening slide is
	/// ignored unless forceClose is given.
	/// </summary>
	private bool isOpened = false;
	/// <summary>
	/// Holds at most one tutorial finger; CreateFinger destroys the previous one before making
	/// another.
	/// </summary>
	private UI_Finger m_Finger;
	/// <summary>
	/// Replaced by Setup only when a non-null tree is passed, and always by SetupFullOpen. Close
	/// asks it to unselect all items.
	/// </summary>
	private UI_UnitEnhanceTree m_ParentMenu;

	/// <summary>
	/// コールバック関数
	/// </summary>
	public System.Action<ResultType, UI_UnitEnhanceDetail> m_OnClick = null;

	/// <summary>
	/// コールバック関数(閉じる)
	/// </summary>
	public System.Action m_Close = null;

	/// <summary>
	/// 習得対象のスキル
	/// </summary>
	public UI_UnitEnhanceTreeItem treeItem = null;


	/// <summary>
	/// Read by GetReleseExBoardCost; it must be assigned before that call, as SetupReleseExBoard
	/// does.
	/// </summary>
	public ExBoardTreeListModel.SlotOpenItem exboardOpenItem = null;

	/// <summary>
	/// count is the number of skills summed. isCrystalActive stays true only when every summed
	/// skill has a positive crystal cost. effectNames is the combined effect text returned to
	/// callers.
	/// </summary>
	public class TotalCost
	{
		public int count = 0;
		public LearnCost cost = new LearnCost();
		public bool isCrystalActive = true;
		public string effectNames = string.Empty;
	}

	/// <summary>
	/// One merged effect line: the first word of the effect name and the summed base value.
	/// </summary>
	public class TotalCostItemParam
	{
		public string name;
		public int value;
	}

	/// <summary>
	/// A per-skill snapshot used only to group and format the effect text after the costs are
	/// summed.
	/// </summary>
	public class TotalCostItem
	{
		public int type;
		public int effectType;
		public string effectTypeName;
		public int baseVal;
	}

	/// <summary>
	/// 課金石を消費して習得する分含む必要素材を加味した必要コスト
	/// </summary>
	private TotalCost GetTotalCost(List<SkillTreeListModel.Skill> skills)
	{
		// Sums crystal and soul over all skills and merges materials by iId into one entry per
		// item, so the grid shows one cell per material id. An empty list gives count 0, zero
		// costs, isCrystalActive true and empty effect text.
		TotalCost totalCost = new TotalCost();
		List<TotalCostItem> tmpTotalCostItemList = new List<TotalCostItem>();
		
		for (int i = 0; i < skills.Count; i++)
		{
			SkillTreeListModel.Skill targetSkill = skills[i];
			// A single skill without a crystal price disables the crystal option for the whole
			// batch. For example, crystal costs 5 and 0 give crystalNum 5 with isCrystalActive
			// false, so Setup shows only the normal button.
			if (targetSkill.learnCost.crystalNum <= 0)
			{
				totalCost.isCrystalActive = false;
			}
			
			totalCost.cost.crystalNum += targetSkill.learnCost.crystalNum;
			totalCost.cost.soul += targetSkill.learnCost.soul;
			TotalCostItem tmpTotalCostItem = new TotalCostItem();
			tmpTotalCostItem.type = targetSkill.type;
			tmpTotalCostItem.effectType = targetSkill.effectType;
			tmpTotalCostItem.effectTypeName = targetSkill.effectTypeName;
			tmpTotalCostItem.baseVal = targetSkill.baseVal;
			tmpTotalCostItemList.Add(tmpTotalCostItem);

			foreach (ItemModel.Param item in targetSkill.learnCost.items)
			{
				// A new entry is built via clone instead of adding the skill's own Param, so later
				// additions change only the total. For example, item 10 ×2 from one skill and ×3
				// from another gives one entry with num 5.
				ItemModel.Param costItem = totalCost.cost.itemCost.Find(x => x.iId == item.iId);
				if (costItem != null)
				{
					costItem.num += item.num;
				}
				else
				{
					ItemModel.Param addItem = new ItemModel.Param();
					addItem.clone(item);
					totalCost.cost.itemCost.Add(addItem);
				}
			}
			totalCost.count++;
		}
		
		Dictionary<string, TotalCostItemParam> effTypeParamDic = new Dictionary<string, TotalCostItemParam>();
		List<string> addEffNameList = new List<string>();
		string keyTmp = string.Empty;
		string effNameTmp = string.Empty;
		
		// Sorting by type groups the effect lines; OrderBy is stable, so skills of equal type keep
		// their input order.
		var keyOrderedTotalCostItemParamlList = tmpTotalCostItemList.OrderBy(tci => tci.type);
		foreach (TotalCostItem tci in keyOrderedTotalCostItemParamlList)
		{
			// Types 1 to 3 are summed per type and effectType under a key such as "2+7". Every
			// other type is listed separately by its full effectTypeName.
			if (tci.type == 1 || tci.type == 2 || tci.type == 3)
			{
				keyTmp = string.Format("{0}+{1}", tci.type, tci.effectType);
				if (!effTypeParamDic.ContainsKey(keyTmp))
				{
					TotalCostItemParam costParam = new TotalCostItemParam();
				    // Only the first space-separated word becomes the label. A name with no space
				    // is kept whole.
				    string[] nameTmp = tci.effectTypeName.Split(' ');
					costParam.name = nameTmp[0];
					costParam.value = tci.baseVal;
					effTypeParamDic.Add(keyTmp, costParam);
				}
				else
				{
					// For example, two skills with the same key and baseVal 10 and 15 become one
					// line with value 25.
					effTypeParamDic[keyTmp].value = effTypeParamDic[keyTmp].value + tci.baseVal;
				}
			}
			else
			{
				addEffNameList.Add(tci.effectTypeName);
			}
		}

		// The count prefix appears only when two or more skills are summed, so a single skill's
		// text starts directly with its effect.
		if (totalCost.count >= 2)
		{
			effNameTmp = effNameTmp + totalCost.count.ToString() +
			             Singleton<MessageManager>.I.GetMessage(
				             Message.Common_msg.SOULBOARD_OPEN_QUESTION_CONFIRM);
		}
		
		foreach (KeyValuePair<string , TotalCostItemParam> kvp in effTypeParamDic)
		{
			//add space is first
			if (effNameTmp != string.Empty)
			{
				effNameTmp = effNameTmp +
				             Singleton<MessageManager>.I.GetMessage(
					             Message.Common_msg.SOULBOARD_MULTI_OPEN_QUESTION_BR);
			}

			string sign = string.Empty;
			// Non-negative values get an explicit plus sign, while negatives already carry their
			// minus from the int conversion: 25 gives "+25", 0 gives "+0", -5 gives "-5".
			if (kvp.Value.value >= 0)
			{
				sign = "+";
			}
			effNameTmp = effNameTmp + kvp.Value.name + " " + sign + kvp.Value.value;
		}

		// The unsummed names are sorted with the default string comparer and always come after all
		// summed lines.
		addEffNameList.Sort();
		foreach (string effNameTmpTmp in addEffNameList)
		{
			//add space is first
			if (effNameTmp != string.Empty)
			{
				effNameTmp = effNameTmp +
				             Singleton<MessageManager>.I.GetMessage(
					             Message.Common_msg.SOULBOARD_MULTI_OPEN_QUESTION_BR);
			}

			effNameTmp = effNameTmp + effNameTmpTmp;
		}

		totalCost.effectNames = effNameTmp;
		return totalCost;
	}

	private TotalCost GetReleseExBoardCost()
	{
		// With no slot assigned, the default TotalCost is returned: zero cost, count 0, crystal
		// still flagged active and empty names.
		TotalCost totalCost = new TotalCost();
		ExBoardTreeListModel.SlotOpenItem exboardItem = exboardOpenItem;

		if (exboardItem == null)
		{
			return totalCost;
		}
		
		// Releasing a slot never offers the crystal route, and it counts as one unit with a fixed
		// effect message, whatever items it needs.
		totalCost.isCrystalActive = false;
		totalCost.cost.crystalNum = 0;
		totalCost.cost.soul = exboardItem.soul;

		foreach (ItemModel.Param item in exboardItem.items)
		{
			ItemModel.Param costItem = totalCost.cost.itemCost.Find(i => i.iId == item.iId);
			if (costItem != null)
			{
				costItem.num += item.num;
			}
			else
			{
				ItemModel.Param addItem = new ItemModel.Param();
				addItem.clone(item);
				totalCost.cost.itemCost.Add(addItem);
			}
		}
		totalCost.count++;
		
		totalCost.effectNames  = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_SOUL_BOARD);
		return totalCost;
	}

	public void Setup(UI_UnitEnhanceTree unitEnhanceTree, UnitModel.Param unit, DeckUserCardDetailModel.CardDetail detail, List<UI_UnitEnhanceTreeItem> items, UI_UnitEnhanceTreeItem item, out int totalCostCrystal, out string totalEffectNames)
	{
		// Delegates with the skills taken from the tree items. The item list must be non-null.
		this.Setup(unitEnhanceTree, unit, detail, items.ConvertAll(_item => _item.m_Skill), item,
			out totalCostCrystal, out totalEffectNames);

		// Runs after the delegated call, which first runs m_ParentMenu.UnselectAllItem, so these
		// selection flags are applied last.
		foreach (UI_UnitEnhanceTreeItem targetItem in items)
		{
			targetItem.isSelect = true;
		}
	}
	
	public void Setup(UI_UnitEnhanceTree unitEnhanceTree, UnitModel.Param unit, DeckUserCardDetailModel.CardDetail detail, List<SkillTreeListModel.Skill> skills, UI_UnitEnhanceTreeItem item, out int totalCostCrystal, out string totalEffectNames)
	{
		// With a null tree the previous m_ParentMenu is kept, and no items are unselected.
		if (unitEnhanceTree != null)
		{
			m_ParentMenu = unitEnhanceTree;
			m_ParentMenu.UnselectAllItem();
		}

		// item may be null, as when a batch has no single target; the LEARNED and LEARNABLE checks
		// below treat null as not learned and interactive.
		this.treeItem = item;
		
		//リリース用の画像の無効化
		m_BgCollider.gameObject.SetActive(false);
		m_SpriteLernText.gameObject.SetActive(true);
		m_SpriteReleseText.gameObject.SetActive(false);

		// Cleared by a soul shortfall or by any material shortfall; it gates only the normal OK
		// button.
		bool enable = true;
		
		TotalCost totalCost = GetTotalCost(skills);
		totalCostCrystal = totalCost.cost.crystalNum;
		totalEffectNames = totalCost.effectNames;
		
		int needSoul = totalCost.cost.soul;
		int stockSoul = Singleton<GlobalDataManager>.I.m_Player.status.soul;
		m_LabelCostSoul.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), needSoul);
		m_LabelStockSoul.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_SOUL), stockSoul);
		
		TweenColor tweenColorStockSoul = m_LabelStockSoul.GetComponent<TweenColor>();
		// When stock is enough, any leftover pulse from an earlier setup is removed and the colour
		// restored. Otherwise a pulse is added only if none exists, so repeated setups do not
		// stack tweens.
		if (stockSoul >= needSoul)
		{
			if (tweenColorStockSoul != null)
			{
				Destroy(tweenColorStockSoul);
			}
			m_LabelStockSoul.color = UI_UnitEnhanceTree.stockStringColor;
		}
		else
		{
			if (tweenColorStockSoul == null)
			{
				tweenColorStockSoul = m_LabelStockSoul.gameObject.AddComponent<TweenColor>();
				tweenColorStockSoul.from = UI_UnitEnhanceTree.stockStringColor;
				tweenColorStockSoul.to = Color.red;
				tweenColorStockSoul.style = UITweener.Style.PingPong;
				tweenColorStockSoul.duration = 1.0f;
			}
			enable = false;
		}
		
		List<ItemModel.Param> needItems = totalCost.cost.items;

		// The cell's rune sprite stays hidden and textureless until the async load finishes. The
		// callback re-checks v and v.rune because DestroyList may destroy the cell first, and
		// destroyed Unity objects compare equal to null.
		System.Action<UI_UnitEnhanceDetailRune, ItemParam> SetRune = (v, cost) =>
		{
			v.gameObject.SetActive(true);
			                                                                                    
			v.rune.mainTexture = null;
			v.rune.gameObject.SetActive(false);
			Singleton<ResourceManager>.I.LoadAsyncRequest(cost.GetImagePath(), this, (asset) =>
				{
					if (v != null && v.rune != null)
					{
						v.rune.mainTexture = asset.asset as Texture2D;
						v.rune.gameObject.SetActive(true);
					}
				},
				true, false, true);
			
		};

		// Clears the old cells first so that itemList.Count restarts at 0 and positions start at
		// the first grid slot.
		DestroyList();
		
		foreach (ItemModel.Param costItem in needItems)
		{
			//ワイアードモデルのクローンしたものを使う
			GameObject itemObject = (GameObject)Instantiate(listItemPrefab, this.transform.position, this.transform.rotation);
			UI_UnitEnhanceDetailRune runeItem = itemObject.GetComponent<UI_UnitEnhanceDetailRune>();
			
			// リストに浮遊状態で生成されるので、リストの親子関係を再度構築
			runeItem.transform.parent = (this.listPanel.transform);
			// Five columns 135 apart, centred on column 2, with rows 150 lower each. For example,
			// index 0 sits at (-270, 0) and index 7 at (0, -150).
			runeItem.transform.localPosition = new Vector3((itemList.Count % 5 - 2) * 135 , (itemList.Count / 5) * -150 , 0); 
			//見た目の大きさをもとに戻す
			runeItem.transform.localScale = Vector3.one;
			
			SetRune(runeItem, costItem);

			// A material the player has never held counts as 0 in stock.
			ItemModel.Param stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(i => i.iId == costItem.iId);
			int stockNum = stockItem == null ? 0 : stockItem.num;
			runeItem.needNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), costItem.num);
			runeItem.stockNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_RUNE), stockNum);
			
			TweenColor tweenColor = runeItem.stockNum.GetComponent<TweenColor>();
			// Unlike the soul label, an existing tween is reused and its settings are rewritten on
			// every shortfall.
			if (stockNum >= costItem.num)
			{
				Destroy(tweenColor);
				runeItem.black.gameObject.SetActive(false);
				runeItem.stockNum.color = UI_UnitEnhanceTree.stockStringColor;
			}
			else
			{
				runeItem.black.gameObject.SetActive(true);
				if (tweenColor == null)
				{
					tweenColor = runeItem.stockNum.gameObject.AddComponent<TweenColor>();
				}
				tweenColor.from = UI_UnitEnhanceTree.stockStringColor;
				tweenColor.to = Color.red;
				tweenColor.style = UITweener.Style.PingPong;
				tweenColor.duration = 1.0f;
				enable = false;
			}

			itemList.Add(runeItem);
		}
		
		// Resets the scroll after all cells exist, so the view bounds include the new rows.
		ResetScrollView();

		Color color;
		m_LabelStatusMessage.text = GetStatusMessage(out color, totalCost);
		m_LabelStatusMessage.color = color;

		// An already learned skill gets the compact, button-less layout with a fixed height of 340
		// and a green status message.
		if (item != null && item.m_Skill.learnStatus == (int) AbilityModel.LearnStatus.LEARNED)
		{
			m_LabelStatusMessage.color = new Color(0.0f, 0.5f, 0.0f, 1.0f);
			m_ButtonOKCrystal.gameObject.SetActive(false);
			m_ButtonOKNormal.gameObject.SetActive(false);
			bg.height = 340;
			listPanel.bottomAnchor.absolute = 112;
			listPanelBG.bottomAnchor.absolute = 112;
			
			m_SoulBGL.bottomAnchor.absolute = 40;
			m_SoulBGL.topAnchor.absolute = 97;
		}
		else
		{
			listPanel.bottomAnchor.absolute = 245;
			listPanelBG.bottomAnchor.absolute = 245;
			m_SoulBGL.bottomAnchor.absolute = 173;
			m_SoulBGL.topAnchor.absolute = 230;
			// The crystal button appears only when the total crystal cost is positive and every
			// skill allowed crystals. The two buttons then sit side by side at ±166; otherwise the
			// normal button is centred.
			if (totalCost.cost.crystalNum > 0 && totalCost.isCrystalActive)
			{
				m_ButtonOKNormal.transform.localPosition = new Vector3(166, 0, 0);
				m_ButtonOKCrystal.num.text = totalCost.cost.crystalNum.ToString();
				m_ButtonOKCrystal.transform.localPosition = new Vector3(-166, 0, 0);
				m_ButtonOKCrystal.gameObject.SetActive(true);
			}
			else
			{
				m_ButtonOKCrystal.gameObject.SetActive(false);
				m_ButtonOKCrystal.transform.localPosition = new Vector3(0, 0, 0);
				m_ButtonOKNormal.transform.localPosition = new Vector3(0, 0, 0);
			}
			m_ButtonOKNormal.gameObject.SetActive(true);

			// Integer division happens before the float assignment. 0 to 5 cells give 0 and height
			// 470, and 6 to 10 cells give 1 and height 620. 11 or more give 2 or more, which is
			// capped to 1.5 for height 695. With 0 cells, -1/5 truncates to 0.
			float rate = (itemList.Count - 1) / 5;//必要素材最大数に上限があるとすればここは変更しなくていい
			if (rate > 1)
			{
				rate = 1.5f;
			}
			bg.height = 470 + (int)(150 * rate);
		}

		// The crystal button needs only interactivity, so it stays tappable while soul or
		// materials are short. The normal button also needs enable.
		bool isInteractive = item == null || item.m_Skill.learnStatus == (int) AbilityModel.LearnStatus.LEARNABLE;
		m_ButtonOKNormal.collider.enabled = m_ButtonOKNormal.isEnabled = (enable && isInteractive);
		m_ButtonOKCrystal.collider.enabled = m_ButtonOKCrystal.button.isEnabled = isInteractive;

		// チュートリアルの場合は指を追加表示
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial())
		{
			// The finger is parented to the normal OK button and replaces any finger already
			// shown.
			this.CreateFinger(m_ButtonOKNormal.gameObject);
		}
	}

	/// <summary>
	/// In this release variant, the parameter named treeItem is the slot and hides the field of the
	/// same name, which stays unchanged. m_ParentMenu is also not touched here.
	/// </summary>
	public void SetupReleseExBoard(UnitModel.Param unit, DeckUserCardDetailModel.CardDetail detail, ExBoardTreeListModel.SlotOpenItem treeItem,out int totalCostCrystal, out string totalEffectNames)
	{
		//リリース用の画像の有効化
		m_BgCollider.gameObject.SetActive(false);
		m_SpriteLernText.gameObject.SetActive(false);
		m_SpriteReleseText.gameObject.SetActive(true);
		
		// Must be set before GetReleseExBoardCost, which reads this field rather than the
		// parameter.
		this.exboardOpenItem = treeItem;
		
		bool enable = true;
		TotalCost totalCost = GetReleseExBoardCost();
		totalCostCrystal = totalCost.cost.crystalNum;
		totalEffectNames = totalCost.effectNames;
		
		int needSoul = totalCost.cost.soul;
		int stockSoul = Singleton<GlobalDataManager>.I.m_Player.status.soul;
		m_LabelCostSoul.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), needSoul);
		m_LabelStockSoul.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_SOUL), stockSoul);
		
		TweenColor tweenColorStockSoul = m_LabelStockSoul.GetComponent<TweenColor>();
		if (stockSoul >= needSoul)
		{
			if (tweenColorStockSoul != null)
			{
				Destroy(tweenColorStockSoul);
			}
			m_LabelStockSoul.color = UI_UnitEnhanceTree.stockStringColor;
		}
		else
		{
			if (tweenColorStockSoul == null)
			{
				tweenColorStockSoul = m_LabelStockSoul.gameObject.AddComponent<TweenColor>();
				tweenColorStockSoul.from = UI_UnitEnhanceTree.stockStringColor;
				tweenColorStockSoul.to = Color.red;
				tweenColorStockSoul.style = UITweener.Style.PingPong;
				tweenColorStockSoul.duration = 1.0f;
			}
			enable = false;
		}
		
		// Cells come straight from the slot's item list, not from the merged cost, so a repeated
		// iId produces separate cells, each compared with the full stock.
		List<ItemModel.Param> needItems = treeItem.items;

		System.Action<UI_UnitEnhanceDetailRune, ItemParam> SetRune = (v, cost) =>
		{
			v.gameObject.SetActive(true);
			                                                                                    
			v.rune.mainTexture = null;
			v.rune.gameObject.SetActive(false);
			Singleton<ResourceManager>.I.LoadAsyncRequest(cost.GetImagePath(), this, (asset) =>
				{
					if (v != null && v.rune != null)
					{
						v.rune.mainTexture = asset.asset as Texture2D;
						v.rune.gameObject.SetActive(true);
					}
				},
				true, false, true);
			
		};

		DestroyList();
		
		foreach (ItemModel.Param costItem in needItems)
		{
			//ワイアードモデルのクローンしたものを使う
			GameObject itemObject = (GameObject)Instantiate(listItemPrefab, this.transform.position, this.transform.rotation);
			UI_UnitEnhanceDetailRune runeItem = itemObject.GetComponent<UI_UnitEnhanceDetailRune>();
			
			// リストに浮遊状態で生成されるので、リストの親子関係を再度構築
			runeItem.transform.parent = (this.listPanel.transform);
			runeItem.transform.localPosition = new Vector3((itemList.Count % 5 - 2) * 135 , (itemList.Count / 5) * -150 , 0); 
			//見た目の大きさをもとに戻す
			runeItem.transform.localScale = Vector3.one;
			
			SetRune(runeItem, costItem);

			ItemModel.Param stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(i => i.iId == costItem.iId);
			int stockNum = stockItem == null ? 0 : stockItem.num;
			runeItem.needNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), costItem.num);
			runeItem.stockNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_RUNE), stockNum);
			
			TweenColor tweenColor = runeItem.stockNum.GetComponent<TweenColor>();
			if (stockNum >= costItem.num)
			{
				Destroy(tweenColor);
				runeItem.black.gameObject.SetActive(false);
				runeItem.stockNum.color = UI_UnitEnhanceTree.stockStringColor;
			}
			else
			{
				runeItem.black.gameObject.SetActive(true);
				if (tweenColor == null)
				{
					tweenColor = runeItem.stockNum.gameObject.AddComponent<TweenColor>();
				}
				tweenColor.from = UI_UnitEnhanceTree.stockStringColor;
				tweenColor.to = Color.red;
				tweenColor.style = UITweener.Style.PingPong;
				tweenColor.duration = 1.0f;
				enable = false;
			}

			itemList.Add(runeItem);
		}
		
		ResetScrollView();

		Color color;
		m_LabelStatusMessage.text = GetExBoardStatusMessage( out color,totalCost);
		m_LabelStatusMessage.color = color;
		// Release always uses the full layout with only the centred normal button visible.
		listPanel.bottomAnchor.absolute = 245;
		listPanelBG.bottomAnchor.absolute = 245;
		m_SoulBGL.bottomAnchor.absolute = 173;
		m_SoulBGL.topAnchor.absolute = 230;
		m_ButtonOKCrystal.gameObject.SetActive(false);
		m_ButtonOKCrystal.transform.localPosition = new Vector3(0, 0, 0);
		m_ButtonOKNormal.transform.localPosition = new Vector3(0, 0, 0);
		m_ButtonOKNormal.gameObject.SetActive(true);

		float rate = (itemList.Count - 1) / 5;//必要素材最大数に上限があるとすればここは変更しなくていい
		if (rate > 1)
		{
			rate = 1.5f;
		}
		bg.height = 470 + (int)(150 * rate);

		// Interactivity is fixed here, so the normal button depends solely on whether soul and
		// every material are covered.
		bool isInteractive = true;
		m_ButtonOKNormal.collider.enabled = m_ButtonOKNormal.isEnabled = (enable && isInteractive);
		m_ButtonOKCrystal.collider.enabled = m_ButtonOKCrystal.button.isEnabled = isInteractive;
	}
	
	/// <summary>
	/// 課金石を消費して習得する分含む必要素材を加味した必要コスト
	/// </summary>
	private TotalCost GetTotalCostFullOpen(List<UI_UnitEnhanceTreeItem> unitEnhanceTreeItems, ref List<int> skillNos)
	{
		// CreateCurrentFullCost chooses the skills and fills the snapshots and skillNos. The
		// effect text is then built the same way as in GetTotalCost.
		List<TotalCostItem> tmpTotalCostItemList = new List<TotalCostItem>();
		TotalCost totalCost = CreateCurrentFullCost(unitEnhanceTreeItems, ref tmpTotalCostItemList, ref skillNos);
		
		Dictionary<string, TotalCostItemParam> effTypeParamDic = new Dictionary<string, TotalCostItemParam>();
		List<string> addEffNameList = new List<string>();
		string keyTmp = string.Empty;
		string effNameTmp = string.Empty;
		
		var keyOrderedTotalCostItemParamlList = tmpTotalCostItemList.OrderBy(tci => tci.type);
		foreach (TotalCostItem tci in keyOrderedTotalCostItemParamlList)
		{
			if (tci.type == 1 || tci.type == 2 || tci.type == 3)
			{
				keyTmp = string.Format("{0}+{1}", tci.type, tci.effectType);
				if (!effTypeParamDic.ContainsKey(keyTmp))
				{
					TotalCostItemParam costParam = new TotalCostItemParam();
					string[] nameTmp = tci.effectTypeName.Split(' ');
					costParam.name = nameTmp[0];
					costParam.value = tci.baseVal;
					effTypeParamDic.Add(keyTmp, costParam);
				}
				else
				{
					effTypeParamDic[keyTmp].value = effTypeParamDic[keyTmp].value + tci.baseVal;
				}
			}
			else
			{
				addEffNameList.Add(tci.effectTypeName);
			}
		}

		if (totalCost.count >= 2)
		{
			effNameTmp = effNameTmp + totalCost.count.ToString() +
			             Singleton<MessageManager>.I.GetMessage(
				             Message.Common_msg.SOULBOARD_OPEN_QUESTION_CONFIRM);
		}
		
		foreach (KeyValuePair<string , TotalCostItemParam> kvp in effTypeParamDic)
		{
			//add space is first
			if (effNameTmp != string.Empty)
			{
				effNameTmp = effNameTmp +
				             Singleton<MessageManager>.I.GetMessage(
					             Message.Common_msg.SOULBOARD_MULTI_OPEN_QUESTION_BR);
			}

			string sign = string.Empty;
			if (kvp.Value.value >= 0)
			{
				sign = "+";
			}
			effNameTmp = effNameTmp + kvp.Value.name + " " + sign + kvp.Value.value;
		}

		addEffNameList.Sort();
		foreach (string effNameTmpTmp in addEffNameList)
		{
			//add space is first
			if (effNameTmp != string.Empty)
			{
				effNameTmp = effNameTmp +
				             Singleton<MessageManager>.I.GetMessage(
					             Message.Common_msg.SOULBOARD_MULTI_OPEN_QUESTION_BR);
			}

			effNameTmp = effNameTmp + effNameTmpTmp;
		}

		totalCost.effectNames = effNameTmp;
		return totalCost;
	}
	
	/// <summary>
	/// 習得可能なソウルボードまでを習得する場合の取得材料を取得する
	/// </summary>
	private TotalCost CreateCurrentFullCost(List<UI_UnitEnhanceTreeItem> unitEnhanceTreeItems, ref List<TotalCostItem> totalCostItemList, ref List<int> skillNos)
	{
		// Picks as many reachable skills as current stock allows. Existing skillNos entries count
		// as already chosen, and each accepted skill is appended to skillNos and marked isSelect
		// on its tree item.
		TotalCost totalCost = new TotalCost();
		int stockSoul = Singleton<GlobalDataManager>.I.m_Player.status.soul;
		
		UI_UnitEnhanceTreeItem unitEnhanceTreeItem = null;
		List<SkillTreeListModel.Skill> tmpSkills = new List<SkillTreeListModel.Skill>();
		List<int> notOpenList = new List<int>();

		// A tree item starts a chain only if it is not learned, not locked, has a previous item
		// and is not already chosen.
		for (int i = 0; i < unitEnhanceTreeItems.Count; i++)
		{
			unitEnhanceTreeItem = unitEnhanceTreeItems[i];
			if (unitEnhanceTreeItem == null)
			    continue;
			
			if(unitEnhanceTreeItem.m_Skill.learnStatus == (int)AbilityModel.LearnStatus.LEARNED)
			    continue;
			
			if(unitEnhanceTreeItem.m_Skill.LearnStatus == AbilityModel.LearnStatus.LOCKED)
			    continue;
			
			//習得対象スキルのない軸は取る価値なし
			if (unitEnhanceTreeItem.m_PrevItem == null)
				continue;

			if (skillNos.Contains(unitEnhanceTreeItem.m_Skill.no))
				continue;
			
			tmpSkills.Clear();

			// Walks up m_PrevItem, collecting skills until it reaches a root, a chosen item or a
			// learned item. For example, with C after B after A and A learned, starting at C
			// collects [C, B].
			while (true)
			{
				tmpSkills.Add(unitEnhanceTreeItem.m_Skill);

				if (unitEnhanceTreeItem.m_PrevItem == null)
				{
					break;
				}

				//前置きのスキルがもう取っている場合は、ここから上は考えない
				if (skillNos.Contains(unitEnhanceTreeItem.m_PrevItem.m_Skill.no))
				{
					break;
				}
				if (unitEnhanceTreeItem.m_PrevItem.m_Skill.learnStatus == (int)AbilityModel.LearnStatus.LEARNED)
				{
					break;
				}

				unitEnhanceTreeItem = unitEnhanceTreeItem.m_PrevItem;				
			}

			// Once any skill in a chain is rejected, this flag stays true for the rest of that
			// chain, so skills further from the learned part are rejected too.
			bool isSelect = false;
			// Iterates from the end of the collected list, so skills nearest the learned part are
			// tried first: in the example above, B and then C.
			for (int j = tmpSkills.Count - 1; j >= 0; j--)
			{
				SkillTreeListModel.Skill targetSkill = tmpSkills[j];
				if (targetSkill == null)
					continue;

				// Soul is checked cumulatively against stock, including the skills already
				// accepted from earlier chains.
				if (totalCost.cost.soul + targetSkill.learnCost.soul > stockSoul)
				{
					isSelect = true;
				}

				bool free = false;
				//下記の課金石による素材コンプリートに複数素材が同時にサポートするには制作を見直す必要がある
				if (isSelect == false)
				{
					// Materials are committed one by one as they pass the cumulative stock check.
					for (int indexItem = 0; indexItem < targetSkill.learnCost.items.Count; indexItem++)
					{
						ItemModel.Param item = targetSkill.learnCost.items[indexItem];
						if (item == null)
							continue;
						ItemModel.Param costItem = totalCost.cost.itemCost.Find(it => it.iId == item.iId);
						ItemModel.Param stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(it => it.iId == item.iId);
						int stockNum = stockItem == null ? 0 : stockItem.num;
						if (costItem != null)
						{
							if (costItem.num + item.num > stockNum)
							{
								free = true;
							}
						}
						else
						{
							if (item.num > stockNum)
							{
								free = true;
							}
						}

						if (free == true)
						{
							// If a later material fails, the amounts of this skill's earlier
							// materials are subtracted again and entries that drop to zero are
							// removed. For example, X ×2 passes and Y ×5 fails with stock 3, so X
							// is reduced by 2 and the totals are unchanged.
							if (indexItem >= 1)
							{
								for (int indexPrevItem = indexItem - 1; indexPrevItem >= 0; indexPrevItem--)
								{
									ItemModel.Param prevItem = targetSkill.learnCost.items[indexPrevItem];
									if (prevItem == null)
										continue;
									ItemModel.Param prevCostItem = totalCost.cost.itemCost.Find(it => it.iId == prevItem.iId);
									if (prevCostItem != null)
									{
										prevCostItem.num -= prevItem.num;
										if (prevCostItem.num <= 0)
											totalCost.cost.itemCost.Remove(prevCostItem);
									}
								}
							}
							break;
						}
						else
						{
							if (costItem != null)
							{
								costItem.num += item.num;
							}
							else
							{
								ItemModel.Param addItem = new ItemModel.Param();
								addItem.clone(item);
								totalCost.cost.itemCost.Add(addItem);
							}
						}
					}
				}

				if (free == true)
				{
					isSelect = true;
				}
				
				// An accepted skill adds its crystal and soul and records its number, snapshot and
				// selection. Unlike GetTotalCost, isCrystalActive is never cleared here.
				if (isSelect == false)
				{
					totalCost.cost.crystalNum += targetSkill.learnCost.crystalNum;
					totalCost.cost.soul += targetSkill.learnCost.soul;
					skillNos.Add(targetSkill.no);
					// The tree item is looked up by skill number because the loop variable was
					// moved up the chain during the walk.
					unitEnhanceTreeItem = unitEnhanceTreeItems.Find(tr => tr.m_Skill.no == targetSkill.no);
					TotalCostItem tmpTotalCostItem = new TotalCostItem();
					tmpTotalCostItem.type = targetSkill.type;
					tmpTotalCostItem.effectType = targetSkill.effectType;
					tmpTotalCostItem.effectTypeName = targetSkill.effectTypeName;
					tmpTotalCostItem.baseVal = targetSkill.baseVal;
					totalCostItemList.Add(tmpTotalCostItem);
					unitEnhanceTreeItem.isSelect = true;
					totalCost.count++;
				}
				else if (notOpenList.Contains(targetSkill.no) == false)
				{
				    notOpenList.Add(targetSkill.no);
				}
			}
		}
		
		//一つも開放ができない場合はそのままの消費量で開放させる
		if (totalCost.count == 0 && notOpenList.Count > 0)
		{
			// The fallback replaces the caller's skillNos and charges every rejected skill in
			// full. For example, with 100 soul in stock and one reachable skill costing 150, the
			// totals become 150 soul and that skill is selected.
			skillNos.Clear();
			for (int i = 0; i < notOpenList.Count; i++ )
			{
				skillNos.Add(notOpenList[i]);
				unitEnhanceTreeItem = unitEnhanceTreeItems.Find(tr => tr.m_Skill.no == notOpenList[i]);
				SkillTreeListModel.Skill targetSkill = unitEnhanceTreeItem.m_Skill;

				for (int indexItem = 0; indexItem < targetSkill.learnCost.items.Count; indexItem++)
				{
					ItemModel.Param item = targetSkill.learnCost.items[indexItem];
					if (item == null)
						continue;
					ItemModel.Param costItem = totalCost.cost.itemCost.Find(it => it.iId == item.iId);
					if (costItem != null)
					{
						costItem.num += item.num;
					}
					else
					{
						ItemModel.Param addItem = new ItemModel.Param();
						addItem.clone(item);
						totalCost.cost.itemCost.Add(addItem);
					}
				}
				
				totalCost.cost.crystalNum += targetSkill.learnCost.crystalNum;
				totalCost.cost.soul += targetSkill.learnCost.soul;
				TotalCostItem tmpTotalCostItem = new TotalCostItem();
				tmpTotalCostItem.type = unitEnhanceTreeItem.m_Skill.type;
				tmpTotalCostItem.effectType = unitEnhanceTreeItem.m_Skill.effectType;
				tmpTotalCostItem.effectTypeName = unitEnhanceTreeItem.m_Skill.effectTypeName;
				tmpTotalCostItem.baseVal = unitEnhanceTreeItem.m_Skill.baseVal;
				totalCostItemList.Add(tmpTotalCostItem);
				unitEnhanceTreeItem.isSelect = true;
				totalCost.count++;
			}
		}
		
		// Materials are ordered by ascending iId so the grid shows them in item id order.
		totalCost.cost.items.Sort((a, b) => a.iId - b.iId);

		return totalCost;
	}

	public void SetupFullOpen( UI_UnitEnhanceTree unitEnhanceTree, out int totalCostCrystal, out string totalEffectNames, ref List<int> skillNos)
	{
		// Set unconditionally and dereferenced on the next lines, so unitEnhanceTree cannot be
		// null. Unlike Setup, the tree's items are not unselected here.
		this.m_ParentMenu = unitEnhanceTree;
		
		//リリース用の画像の無効化
		m_BgCollider.gameObject.SetActive(false);
		
		m_SpriteLernText.gameObject.SetActive(true);
		m_SpriteReleseText.gameObject.SetActive(false);
		
		bool enable = true;
		
		// skillNos returns to the caller holding the chosen skill numbers, including any entries
		// it already had unless the fallback replaced them.
		TotalCost totalCost = GetTotalCostFullOpen(unitEnhanceTree.m_UnitEnhanceTreeItems, ref skillNos);
		totalCostCrystal = totalCost.cost.crystalNum;
		totalEffectNames = totalCost.effectNames;
		
		int needSoul = totalCost.cost.soul;
		int stockSoul = Singleton<GlobalDataManager>.I.m_Player.status.soul;
		m_LabelCostSoul.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), needSoul);
		m_LabelStockSoul.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_SOUL), stockSoul);
		
		TweenColor tweenColorStockSoul = m_LabelStockSoul.GetComponent<TweenColor>();
		if (stockSoul >= needSoul)
		{
			if (tweenColorStockSoul != null)
			{
				Destroy(tweenColorStockSoul);
			}
			m_LabelStockSoul.color = UI_UnitEnhanceTree.stockStringColor;
		}
		else
		{
			if (tweenColorStockSoul == null)
			{
				tweenColorStockSoul = m_LabelStockSoul.gameObject.AddComponent<TweenColor>();
				tweenColorStockSoul.from = UI_UnitEnhanceTree.stockStringColor;
				tweenColorStockSoul.to = Color.red;
				tweenColorStockSoul.style = UITweener.Style.PingPong;
				tweenColorStockSoul.duration = 1.0f;
			}
			enable = false;
		}
		
		List<ItemModel.Param> needItems = totalCost.cost.items;

		System.Action<UI_UnitEnhanceDetailRune, ItemParam> SetRune = (v, cost) =>
		{
			v.gameObject.SetActive(true);
			                                                                                    
			v.rune.mainTexture = null;
			v.rune.gameObject.SetActive(false);
			Singleton<ResourceManager>.I.LoadAsyncRequest(cost.GetImagePath(), this, (asset) =>
				{
					if (v != null && v.rune != null)
					{
						v.rune.mainTexture = asset.asset as Texture2D;
						v.rune.gameObject.SetActive(true);
					}
				},
				true, false, true);
			
		};

		DestroyList();
		
		foreach (ItemModel.Param costItem in needItems)
		{
			//ワイアードモデルのクローンしたものを使う
			GameObject itemObject = (GameObject)Instantiate(listItemPrefab, this.transform.position, this.transform.rotation);
			UI_UnitEnhanceDetailRune item = itemObject.GetComponent<UI_UnitEnhanceDetailRune>();
			
			// リストに浮遊状態で生成されるので、リストの親子関係を再度構築
			item.transform.parent = (this.listPanel.transform);
			item.transform.localPosition = new Vector3((itemList.Count % 5 - 2) * 135 , (itemList.Count / 5) * -150 , 0); 
			//見た目の大きさをもとに戻す
			item.transform.localScale = Vector3.one;
			
			SetRune(item, costItem);

			ItemModel.Param stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(i => i.iId == costItem.iId);
			int stockNum = stockItem == null ? 0 : stockItem.num;
			item.needNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), costItem.num);
			item.stockNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_RUNE), stockNum);
			
			TweenColor tweenColor = item.stockNum.GetComponent<TweenColor>();
			if (stockNum >= costItem.num)
			{
				Destroy(tweenColor);
				item.black.gameObject.SetActive(false);
				item.stockNum.color = UI_UnitEnhanceTree.stockStringColor;
			}
			else
			{
				item.black.gameObject.SetActive(true);
				if (tweenColor == null)
				{
					tweenColor = item.stockNum.gameObject.AddComponent<TweenColor>();
				}
				tweenColor.from = UI_UnitEnhanceTree.stockStringColor;
				tweenColor.to = Color.red;
				tweenColor.style = UITweener.Style.PingPong;
				tweenColor.duration = 1.0f;
				enable = false;
			}

			itemList.Add(item);
		}
		
		ResetScrollView();

		Color color;
		m_LabelStatusMessage.text = GetStatusMessageFullOpen(out color, totalCost);
		m_LabelStatusMessage.color = color;

		// When the parent's unit is at Level 100, the compact, button-less layout is used.
		if (m_ParentMenu.m_Unit.Level == 100)
		{
			m_LabelStatusMessage.color = new Color(0.0f, 0.5f, 0.0f, 1.0f);
			m_ButtonOKCrystal.gameObject.SetActive(false);
			m_ButtonOKNormal.gameObject.SetActive(false);
			bg.height = 340;
			listPanel.bottomAnchor.absolute = 112;
			listPanelBG.bottomAnchor.absolute = 112;
			
			m_SoulBGL.bottomAnchor.absolute = 40;
			m_SoulBGL.topAnchor.absolute = 97;
		}
		else
		{
			listPanel.bottomAnchor.absolute = 245;
			listPanelBG.bottomAnchor.absolute = 245;
			m_SoulBGL.bottomAnchor.absolute = 173;
			m_SoulBGL.topAnchor.absolute = 230;
			// The crystal button is always hidden in this mode, even though it is still enabled
			// below.
			m_ButtonOKCrystal.gameObject.SetActive(false);
			m_ButtonOKCrystal.transform.localPosition = new Vector3(0, 0, 0);
			m_ButtonOKNormal.transform.localPosition = new Vector3(0, 0, 0);
			m_ButtonOKNormal.gameObject.SetActive(true);

			float rate = (itemList.Count - 1) / 5;//必要素材最大数に上限があるとすればここは変更しなくていい
			if (rate > 1)
			{
				rate = 1.5f;
			}
			bg.height = 470 + (int)(150 * rate);
		}

		// Only the stock checks gate the normal button; no learn-status check applies in this
		// mode.
		m_ButtonOKNormal.collider.enabled = m_ButtonOKNormal.isEnabled = (enable);
		m_ButtonOKCrystal.collider.enabled = m_ButtonOKCrystal.button.isEnabled = true;
	}

	/// <summary>
	/// Stretches bg to the panel width and slides up to y = bg.height over 0.5 s. isOpened and
	/// onComplete are handled only when the tween finishes.
	/// </summary>
	public void Open(System.Action onComplete = null)
	{
		bg.width = (int)panel.width;
		
		iTween.MoveTo(this.gameObject, iTween.Hash(  "y", bg.height ,
													 "islocal", true,
													 "time", 0.5f,
													 "oncomplete", (System.Action)(() => {
														    isOpened = true;
														    if (onComplete != null)
														    {
															    onComplete();
														    }
													 })
					  )
		);
	}

	/// <summary>
	/// Does nothing unless the panel is open or forceClose is true. Items are unselected right away
	/// rather than in the tween callback.
	/// </summary>
	public void Close(System.Action onComplete, bool forceClose = false)
	{
		if (isOpened == false && forceClose == false)
		{
			return;
		}

		//Close時にonCompleteがしっかりコールされるかは怪しいのでリセットを行う
		if (m_ParentMenu != null)
		{
			m_ParentMenu.UnselectAllItem();
		}
		
		// Slides to local y -100. isOpened is cleared after onComplete runs, so that callback
		// still sees the panel as open.
		iTween.MoveTo(this.gameObject, iTween.Hash(	"y", -100f ,
													"islocal", true,
													"time", 0.5f,
													"oncomplete",(System.Action)(() => {
														if ( onComplete != null)
														{
															 onComplete();
														}
														isOpened = false;
													})
					  )
		);
	}
	
	/// <summary>
	/// Reads the treeItem field, so treeItem must be set. A skill with no prerequisite counts as
	/// having it learned.
	/// </summary>
	private bool IsPrevItemLearned()
	{
		if (treeItem.m_PrevItem == null)
			return true;

		return (treeItem.m_PrevItem.m_Skill.learnStatus == (int)AbilityModel.LearnStatus.LEARNED);
	}
	
	/// <summary>
	/// Compares the total soul with the player's current soul.
	/// </summary>
	private bool IsEnoughSoul(TotalCost totalCost)
	{
		int needSoul = totalCost.cost.soul;
		int stockSoul = Singleton<GlobalDataManager>.I.m_Player.status.soul;
		
		return (stockSoul >= needSoul);
	}
	
	/// <summary>
	/// Returns false at the first material whose stock is below the total. An empty material list
	/// gives true.
	/// </summary>
	private bool IsEnoughRune(TotalCost totalCost)
	{
		foreach (ItemModel.Param item in totalCost.cost.items)
		{
			ItemModel.Param stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(i => i.iId == item.iId);
			int stockNum = stockItem == null ? 0 : stockItem.num;
			if (stockNum < item.num)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Loads the prefab from Resources on each call and places it at the parent's origin with unit
	/// scale.
	/// </summary>
	private UI_Finger CreateFinger(GameObject parent)
	{
		// 既に表示済みの場合は消す
		if (m_Finger != null)
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
		
		// 指を作る
		GameObject obj = Instantiate(Resources.Load ("UI/Prefabs/UI_Finger")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		m_Finger = obj.GetComponent<UI_Finger> ();
		return m_Finger;
	}

	/// <summary>
	/// Routing depends on the GameObject names, so renaming a button in the scene stops its
	/// callback. A null callback makes the tap do nothing.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button OK Normal":
				if (m_OnClick != null)
				{
					m_OnClick(ResultType.Normal, this);
				}
				break;
			case "Button OK Crystal":
				if (m_OnClick != null)
				{
					m_OnClick(ResultType.Crystal, this);
				}
				break;
			case "BG":
			case "BG Collider":
				if (m_Close != null)
				{
					m_Close();
				}
				break;
		}
	}

	void Update()
	{
	}

	/// <summary>
	/// Clears the panel's scroll offset, then clamps and resets the UIScrollView, which must exist
	/// on listPanel.
	/// </summary>
	void ResetScrollView()
	{
		Util.ClearPanelScroll(listPanel, Vector3.zero);
		
		UIScrollView scrollView = listPanel.GetComponent<UIScrollView>();
		scrollView.RestrictWithinBounds(true);
		scrollView.ResetPosition();
	}
	
	/// <summary>
	/// Unity defers Destroy until frame end; pending rune loads guard against this with their null
	/// check.
	/// </summary>
	public void DestroyList()
	{
		foreach (UI_UnitEnhanceDetailRune item in itemList)
		{
			Destroy(item.gameObject);
		}
		itemList.Clear();
		ResetScrollView();
	}
}
