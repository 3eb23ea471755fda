/*
 * Shows the result of a character gacha draw. Open stores the result and a completion callback,
 * then a coroutine fetches full card details from the server for each drawn unit, fills the
 * character panels, groups the present items by id, loads and places their 3D models and builds
 * the item description text. After that it runs a chain of callbacks: an optional item dialog, the
 * rainbow flag update, then the deck-edit tutorial hint. The item list is shared with Update,
 * which spins each loaded model, and with OnDestroy, which frees the models, the talk bubble and
 * the finger pointer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App;

/// <summary>
/// ガチャ結果表示.
/// </summary>
public class UI_GachaCharaResult : MonoBehaviour
{
	/// <summary>
	/// キャラ情報.
	/// </summary>
	[Serializable]
	public class CharaInfo
	{
		/// <summary>
		/// Root of one character panel; OpenImp turns it on only when a drawn unit is assigned to
		/// it, so panels beyond the number of units stay hidden.
		/// </summary>
		public GameObject obj;
		public GameObject elemObj;
		/// <summary>
		/// Star sprites in order; star i is shown only when i is below the card rarity, so rarity 3
		/// lights the first three.
		/// </summary>
		public List<UISprite> rarity;
		public UISprite weaponSprite;
		public UISprite attributeSprite;
		public UISprite elemSprite;
		public UILabel nickName;
		public UILabel name;
		public UILabel hp;
		public UILabel sp;
		public UILabel hit;
		public UILabel atk;
		public UILabel def;
		public UILabel agi;
		public UILabel elem;
		public UILabel leaderSkill;
		/// <summary>
		/// When the card has no first attack skill id, the grandparent object of this label is
		/// hidden instead.
		/// </summary>
		public UILabel attackSkill;
	}

	/// <summary>
	/// 所有者.
	/// </summary>
	public UI_Gacha Owner { get; set; }
	/// <summary>
	/// 戻るボタン.
	/// </summary>
	[SerializeField]
	public UIButton m_ButtonBack;
	/// <summary>
	/// もう一回ボタン.
	/// </summary>
	[SerializeField]
	public UIButton m_ButtonOnceMore;

	/// <summary>
	/// These objects are created at runtime, and the talk bubble is parented under the system GUI
	/// rather than here, so each must be destroyed explicitly.
	/// </summary>
	void OnDestroy()
	{
		DestroyItems();
		DestroySimpleTalk();
		DestroyFinger();
	}

	[SerializeField]
	private UIPanel characterPanel;
	/// <summary>
	/// Set in the inspector; its count caps how many drawn units can be shown, and units past it
	/// get no panel.
	/// </summary>
	[SerializeField]
	private List<CharaInfo> charaPanelList;
	[SerializeField]
	private GameObject itemRoot;
	[SerializeField]
	private GameObject item1Root;
	[SerializeField]
	private UILabel item1Label;
	[SerializeField]
	private GameObject item2Root;
	/// <summary>
	/// Mount points for the two-item layout, used in the order of the grouped item list.
	/// </summary>
	[SerializeField]
	private GameObject[] item2Roots = new GameObject[2];
	[SerializeField]
	private UILabel[] item2Labels = new UILabel[2];
	[SerializeField]
	private GameObject item3Root;
	[SerializeField]
	private GameObject[] item3Roots = new GameObject[3];
	[SerializeField]
	private UILabel[] item3Labels = new UILabel[3];
	[SerializeField]
	private UILabel itemDescLabel;
	[SerializeField]
	private UI_GachaWeaponResultMulti.NumSprite m_NumJewel = null;
	[SerializeField]
	private UnityEngine.GameObject m_JewelSprite = null;
	[SerializeField]
	private UITexture m_ItemTexture;
	/// <summary>
	/// 所持数ラベル.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelCrystalNum = null;
	/// <summary>
	/// 所持枚数表示.
	/// </summary>
	[SerializeField]
	private Transform m_ItemPossessionRoot = null;
	/// <summary>
	/// 所持アイテム.
	/// </summary>
	private UI_GachaItemPossession m_ItemPossesion = null;

	/// <summary>
	/// Units appended in draw order once their details arrive, so an index into param.units is also
	/// an index here.
	/// </summary>
	private List<UnitModel.Param> charaList = new List<UnitModel.Param>();

	/// <summary>
	/// Kept for OpenDialogItems, which reads units, order and presentItems from it after OpenImp
	/// has moved on.
	/// </summary>
	private GachaExeModel.Param gachaResult;
	/// <summary>
	/// Receives true for another draw and false for going back.
	/// </summary>
	private Action<bool> completeCallback;

	private List<GetItem> items = new List<GetItem>();
	/// <summary>
	/// One entry per distinct present item id: num counts the copies drawn, obj is the loaded model
	/// and rotY is the spin angle advanced in Update.
	/// </summary>
	private class GetItem
	{
		public int id;
		public string path;
		public int num;
		public GameObject obj;
		public float rotY;
		public string name;
		public string text;
	}
	
	[SerializeField]
	private Camera camera3D;

	[SerializeField]
	private UISprite m_SpriteBase = null;
	[SerializeField]
	private UISprite m_SpriteBaseShort = null;

	[SerializeField]
	private GameObject m_ObjCrystalNum = null;

	//レインボーメダル
	private bool popRainbowRune;

	public bool JoinSeEnable;
	public bool ButtonEnable = true;
	/// <summary>
	/// When false, OpenDialogItems skips the item message and goes straight to its callback.
	/// </summary>
	public bool ShowDialogEnable = true;

	/// <summary>
	/// Forces a garbage collection, then runs the work as a coroutine on this component, so the
	/// object must be active and the work stops if it is destroyed.
	/// </summary>
	public void Open(GachaExeModel.Param param, Action<bool> onComplete)
	{
		Util.GCCollect();

		StartCoroutine(OpenImp(param, onComplete));
	}

	private IEnumerator OpenImp(GachaExeModel.Param param, Action<bool> onComplete)
	{
		gachaResult = param;
		completeCallback = onComplete;

		// Owner must be assigned before Open is called.
		GachaMaster gachaMaster = Owner.CurrentGachaMaster;
		GachaCostItem gachaCostItem = gachaMaster.costItem;

		// Hides every panel and item layout first; the steps below turn on only the parts this
		// result needs.
		foreach (var item in charaPanelList)
		{
			item.obj.SetActive(false);
		}
		itemRoot.SetActive(false);
		item1Root.SetActive(false);
		item2Root.SetActive(false);
		item3Root.SetActive(false);

		//カード獲得
		foreach (UnitModel.Param unit in param.units)
		{
			// Waits for each card's detail request before sending the next, so units are fetched
			// one at a time in draw order.
			yield return StartCoroutine(RequestDeckCardDetailCoroutine(unit));

			charaList.Add(unit);
		}

		{
			// Pairs each unit with its index so panel k shows unit k; once the units run out, the
			// remaining panels are hidden.
			IEnumerator<Tuple<UnitModel.Param, int>> enumerator = param.units.Select((v, i) => new Tuple<UnitModel.Param, int>(v, i)).GetEnumerator();
			foreach (CharaInfo chara in charaPanelList)
			{
				UnitModel.Param player = null;

				if (enumerator.MoveNext())
				{
					int index = enumerator.Current.Item2;

					player = charaList[index];

					chara.leaderSkill.text = player.Card.lsName;
				}
				else
				{
					chara.obj.SetActive(false);
					continue;
				}

				chara.obj.SetActive(true);

				int rarity = 0;
				string weaponSprite = null;
				string attributeSprite = null;
				string elemSprite = null;
				string name = string.Empty;
				int hp = 0;
				int hpMax = 0;
				int sp = 0;
				int spMax = 0;
				int hitLow = 0;
				int hitHigh = 0;
				int atkLow = 0;
				int atkHigh = 0;
				int defLow = 0;
				int defHigh = 0;
				int agiLow = 0;
				int agiHigh = 0;
				string elem = string.Empty;

				{
					CardModel.Param data = player.Card;

					rarity = data.rarity;
					weaponSprite = data.GetWeaponIconSpriteName();
					attributeSprite = CardModel.GetAttributeSpriteName(data.elementType);
					elemSprite = null;
					name = data.name;
					hp = player.HP;
					hpMax = player.SkilledHP;
					sp = player.SP;
					spMax = player.SkilledSP;
					hitLow = player.Hit;
					hitHigh = player.SkilledHit;
					atkLow = player.Atk;
					atkHigh = player.SkilledAtk;
					defLow = player.Def;
					defHigh = player.SkilledDef;
					agiLow = player.Agi;
					agiHigh = player.SkilledAgi;
					elem = CardModel.GetElementTypeText((Refer.ElementType)data.elementType);
				}

				string attackText = string.Empty;
				// A first attack skill id above zero means the card has that skill; otherwise the
				// label stays empty and its whole row is hidden.
				if (player.Card.asId1 > 0)
				{
					attackText = player.Card.asName1;
				}
				else
				{
					chara.attackSkill.transform.parent.parent.gameObject.SetActive(false);
				}

				foreach (Tuple<UISprite, int> star in chara.rarity.Select((v, i) => new Tuple<UISprite, int>(v, i)))
				{
					star.Item1.gameObject.SetActive(star.Item2 < rarity);
				}

				chara.weaponSprite.spriteName = weaponSprite;
				chara.attributeSprite.spriteName = attributeSprite;

				// The element object is shown only when an element sprite name was set; a missing
				// reference only logs a warning instead of throwing.
				if (chara.elemObj != null)
				{
					chara.elemObj.SetActive(elemSprite != null);
				}
				else
				{
					Debug.LogWarning("chara.elemObjなし");
				}
				if (chara.elemSprite != null)
				{
					if (elemSprite != null)
					{
						chara.elemSprite.spriteName = elemSprite;
					}
				}
				else
				{
					Debug.LogWarning("chara.elemSpriteなし");
				}
				{
					chara.name.text = name;
					if (rarity >= 5)
					{
						// Each stat shows the base value, then the skilled value in small bold
						// black text; HP 1200 and 1500 gives 1200 followed by " / 1500" inside the
						// tags.
						chara.hp.text = hp.ToString() + "<b><color=#000><size=18> / " + hpMax + "</size></color></b>";
						chara.sp.text = sp.ToString() + "<b><color=#000><size=18> / " + spMax + "</size></color></b>";
						chara.hit.text = hitLow.ToString() + "<b><color=#000><size=18> / " + hitHigh.ToString() + "</size></color></b>";
						chara.atk.text = atkLow.ToString() + "<b><color=#000><size=18> / " + atkHigh.ToString() + "</size></color></b>";
						chara.def.text = defLow.ToString() + "<b><color=#000><size=18> / " + defHigh.ToString() + "</size></color></b>";
						chara.agi.text = agiLow.ToString() + "<b><color=#000><size=18> / " + agiHigh.ToString() + "</size></color></b>";
					}
					else
					{
						chara.hp.text = hp.ToString() + "<b><color=#000><size=18> / " + hpMax + "</size></color></b>";
						chara.sp.text = sp.ToString() + "<b><color=#000><size=18> / " + spMax + "</size></color></b>";
						chara.hit.text = hitLow.ToString() + "<b><color=#000><size=18> / " + hitHigh.ToString() + "</size></color></b>";
						chara.atk.text = atkLow.ToString() + "<b><color=#000><size=18> / " + atkHigh.ToString() + "</size></color></b>";
						chara.def.text = defLow.ToString() + "<b><color=#000><size=18> / " + defHigh.ToString() + "</size></color></b>";
						chara.agi.text = agiLow.ToString() + "<b><color=#000><size=18> / " + agiHigh.ToString() + "</size></color></b>";
					}
					chara.elem.text = elem;
					chara.attackSkill.text = attackText;
				}
			}
			
			// Groups the present items by id, so three copies of one item give a single entry with
			// num 3 and a single model.
			items.Clear();
			foreach (GachaExeModel.PresentItem item in param.presentItems)
			{
				// Any of these ids sets popRainbowRune, which later routes the flow through
				// OpenDialogItems and clears the first-rainbow save flag.
				if(item.iId == 1000000114 || item.iId == 1000000117 || item.iId == 1000000118 || item.iId == 1000000119 || item.iId == 1000000120 || item.iId == 1000000121 || item.iId == 1000000123)
				{
					popRainbowRune = true;
				}
				if (items.Exists(o => o.id == item.iId))
				{
					items.Find(o => o.id == item.iId).num++;
				}
				else
				{
					items.Add(new GetItem() { id = item.iId, path = ItemModel.GetModelPath(item.iId), num = 1, name = item.name, text = item.text });
				}
			}

			List<string> assets = new List<string>();
			foreach (GetItem item in items)
			{
				assets.Add(item.path);
			}

			// Models load asynchronously and the callback runs later, so the description text and
			// dialogs below can appear before the models do.
			if (assets.Count > 0)
			{
				Singleton<ResourceManager>.I.LoadAsyncRequest(assets, this, (result) =>
				{
					AssetsModel assets2 = result as AssetsModel;
					foreach (GetItem item in items)
					{
						// Each path maps to its loaded asset in the result, and one instance is
						// created per grouped item.
						item.obj = Instantiate(assets2.results[item.path].asset) as GameObject;
						Util.SetLayerInChildren(item.obj.transform, "WCAT_UI (3D)");
					}

					int i = 0;
					// The layout is chosen by the number of distinct ids; a count above three
					// matches no case and leaves every item layout hidden.
					switch (items.Count)
					{
						case 0:
							break;
						case 1:
							item1Root.SetActive(true);
							item2Root.SetActive(false);
							item3Root.SetActive(false);

							items[0].obj.transform.parent = item1Root.transform;
							// The model is reset to its mount point's origin; from then on Update
							// drives its rotation each frame.
							items[0].obj.transform.localPosition = Vector3.zero;
							items[0].obj.transform.localRotation = Quaternion.identity;
							items[0].obj.transform.localScale = Vector3.one * 500f;

							// The single layout shows a count only for two or more copies, while
							// the two and three item layouts always show one, such as x1.
							if (items[0].num > 1)
							{
								item1Label.gameObject.SetActive(true);
								item1Label.text = "x" + items[0].num;
							}
							else
							{
								item1Label.gameObject.SetActive(false);
							}
							break;
						case 2:
							item1Root.SetActive(false);
							item2Root.SetActive(true);
							item3Root.SetActive(false);

							foreach (GetItem item in items)
							{
								item.obj.transform.parent = item2Roots[i].transform;
								item.obj.transform.localPosition = Vector3.zero;
								item.obj.transform.localRotation = Quaternion.identity;
								item.obj.transform.localScale = Vector3.one * 500f;
								item2Labels[i].text = "x" + item.num;
								++i;
							}
							break;
						case 3:
							item1Root.SetActive(false);
							item2Root.SetActive(false);
							item3Root.SetActive(true);

							foreach (GetItem item in items)
							{
								item.obj.transform.parent = item3Roots[i].transform;
								item.obj.transform.localPosition = Vector3.zero;
								item.obj.transform.localRotation = Quaternion.identity;
								item.obj.transform.localScale = Vector3.one * 500f;
								item3Labels[i].text = "x" + item.num;
								++i;
							}
							break;
					}
				});
			}
			else
			{
				item1Root.SetActive(false);
				item2Root.SetActive(false);
				item3Root.SetActive(false);
			}

			// Builds the description in server order: each order entry that matches a grouped item
			// adds a line with its count and name, then its text; entries with no match are
			// skipped, and a newline separates items.
			string str = string.Empty;
			foreach (GachaExeModel.OrderItem order in gachaResult.order)
			{
				GetItem item = items.Find(o => o.id == order.iId);
				if(item == null){
					continue;
				}
				if (!string.IsNullOrEmpty(str)) str += "\n";
				str += "「" + item.num + "" + item.name + "」獲得！\n";
				str += item.text;
			}
			itemDescLabel.text = str;
		}

		Singleton<UIManager>.I.CommonUI.IsShowWaiting = false;

		// Last step of the chain: unblocks input, updates the rainbow flag, then shows the
		// tutorial hint.
		Action<Dialog.Result> onItemsDialogClosed = (s) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			OpenDialogDescriptRaibowRune(() =>
			{
				TutorialGachaCharaResult();
			});
		};

		// Only a draw that gave one of the listed items opens the item dialog first; other draws
		// go straight to the last step.
		Action<Dialog.Result> onResultClosed = (s) =>
		{
			if (popRainbowRune)
			{
				OpenDialogItems(onItemsDialogClosed);
			}
			else
			{
				onItemsDialogClosed(s);
			}
		};

		// Starts the chain at once; neither step reads the result value passed in.
		onResultClosed(Dialog.Result.None);
	}

	/// <summary>
	/// Turns each item 45 degrees per second of 3D time, so 90 degrees after two seconds; the angle
	/// grows even before the model has loaded, so the model starts at that angle.
	/// </summary>
	private void Update()
	{
		foreach (GetItem item in items)
		{
			item.rotY += 45 * Singleton<TimeManager>.I.DeltaTime3D;
			if (item.obj == null) continue;

			item.obj.transform.localRotation = Quaternion.Euler(0, item.rotY, 0);
		}
	}

	/// <summary>
	/// Asks the server for one card's details by its user card id. On error the user can retry,
	/// which sends the same request again with the same onComplete, or give up, which moves to the
	/// fatal scene and never calls onComplete. On success the details are merged into the card with
	/// the + operator and onComplete runs.
	/// </summary>
	private void RequestDeckCardDetail(UnitModel.Param unit, Action onComplete)
	{
		DeckUserCardDetailSendParam sendParam = new DeckUserCardDetailSendParam();
		sendParam.ucId = unit.Card.ucId;

		Singleton<NetworkManager>.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(
			DeckUserCardDetailModel.URL,
			sendParam,
			(ret) =>
			{
				if(ret.Error != App.Network.Error.NONE){
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestDeckCardDetail(unit, onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					}
					);
					return;
				}

				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				unit.Card = unit.Card + ret.result.cardDetail;
				Util.SafeInvoke(onComplete);
			},
			string.Empty
			);
	}

	/// <summary>
	/// Turns the callback request into a coroutine step by checking a flag at each frame end; if
	/// the fatal path is taken, the flag stays set and this loop never ends.
	/// </summary>
	private IEnumerator RequestDeckCardDetailCoroutine(UnitModel.Param unit)
	{
		bool isRequest = true;
		RequestDeckCardDetail(unit, () => { isRequest = false; });

		while (isRequest)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Shows either the crystal count or the cost item's possession view, depending on whether the
	/// gacha has a cost item; the possession UI is created the first time it is needed and reused
	/// after that.
	/// </summary>
	public void RefreshCrystalNum(GachaMaster gachaMaster)
	{
		m_LabelCrystalNum.gameObject.SetActive(gachaMaster.costItem == null);
		m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL),
											Singleton<GlobalDataManager>.I.m_Player.status.crystal);

		m_ItemPossessionRoot.gameObject.SetActive(gachaMaster.costItem != null);
		
		if (gachaMaster.costItem != null)
		{
			if(m_ItemPossesion == null){
				m_ItemPossesion = UI_Util.CreateUI<UI_GachaItemPossession>(m_ItemPossessionRoot, "Gacha/UI_GachaItemPossession_Result");
			}
			m_ItemPossesion.Setup(gachaMaster.costItem);
		}
	}

	private UI_SimpleTalk m_SimpleTalk = null;
	/// <summary>
	/// Removes any earlier bubble first, so at most one exists and m_SimpleTalk refers to the
	/// current one.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		DestroySimpleTalk();
		GameObject g = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		g.transform.parent = parent.transform;
		g.transform.localScale = Vector3.one;

		m_SimpleTalk = g.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}

	/// <summary>
	/// Destroys the loaded models and empties the list, so Update has nothing left to spin.
	/// </summary>
	void DestroyItems()
	{
		foreach (GetItem item in items)
		{
			if (item.obj == null) continue;
			Destroy(item.obj);
			item.obj = null;
		}
		items.Clear();
	}
	
	void DestroySimpleTalk()
	{
		if (m_SimpleTalk == null) return;
		Destroy(m_SimpleTalk.gameObject);
		m_SimpleTalk = null;
	}

	/// <summary>
	/// 指.
	/// </summary>
	private GameObject m_Finger = null;

	/// <summary>
	/// 指作成.
	/// </summary>
	private GameObject CreateFinger(GameObject parent)
	{
		// Removes any earlier pointer first, so only one exists and DestroyFinger can find it.
		DestroyFinger();
		m_Finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		m_Finger.transform.parent = parent.transform;
		m_Finger.transform.localScale = Vector3.one;
		m_Finger.transform.localPosition = Vector3.zero;
		return m_Finger;
	}
	
	/// <summary>
	/// 指削除.
	/// </summary>
	private void DestroyFinger()
	{
		if (m_Finger == null) return;
		Destroy(m_Finger);
		m_Finger = null;
	}

	/// <summary>
	/// Runs only during the deck edit tutorial. It points the finger at the back button and, the
	/// first time only, shows a one-page talk; closing the talk records the tutorial key so the
	/// talk does not appear again.
	/// </summary>
	public void TutorialGachaCharaResult()
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial())
		{
			//氏で指し示す.
            CreateFinger(m_ButtonBack.gameObject);

            //戻る時の簡易おしゃべり( ガチャ結果です )
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_chara_result") == false)
            {
                UI_SimpleTalk talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo inf = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo pagInf = new UI_SimpleTalk.PageInfo();
                pagInf.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_GOTO_DECK_0);
                pagInf.SetCharacter(10400010);
                inf.m_PageInfos.Add(pagInf);
                talk.Open(inf, () =>
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_chara_result");
                    DestroySimpleTalk();
                });
            }
		}
	}
	
	public void OpenDialogDescriptRaibowRune(System.Action onComplete)
	{
		// Clears the first-rainbow save flag the first time one of the listed items is drawn;
		// onComplete runs in every case.
		if(popRainbowRune && Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow)
		{
			//初回の宝箱ガチャ排出履歴
			Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow = false;
		}
		
		onComplete();
	}

	/// <summary>
	/// Shows the item area and hides the character panel when no unit was drawn. The message dialog
	/// opens only for one to three distinct items while ShowDialogEnable is set; otherwise
	/// onComplete, if given, is called at once with Result.None.
	/// </summary>
	private void OpenDialogItems(System.Action<Dialog.Result> onComplete)
	{
		if (gachaResult.units.Count <= 0)
		{
			characterPanel.gameObject.SetActive(false);
		}
		itemRoot.SetActive(true);

		//ゲットしたアイテムメッセージ.
		if (items.Count > 0 && items.Count <= 3 && ShowDialogEnable)
		{
			string str = string.Empty;
			foreach (GachaExeModel.OrderItem order in gachaResult.order)
			{
				// Text comes from the first present item matching each order entry, so this
				// message is not grouped by count the way the description label is.
				GachaExeModel.PresentItem pi = gachaResult.presentItems.Find(o => o.iId == order.iId);
				if (pi == null) continue;
				str += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_GET_ITEM), pi.name, pi.text);
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				str,
				onComplete,
				false
				);
		}
		else if (onComplete != null)
		{
			onComplete.Invoke( Dialog.Result.None );
		}
	}


	private void OnButtonBack()
	{
		// Reports going back through Util.SafeInvoke with the callback stored by Open.
		Util.SafeInvoke<bool>(completeCallback, false);
	}

	private void OnButtonGacha()
	{
		// Reports a request for another draw the same way, with true.
		Util.SafeInvoke<bool>(completeCallback, true);
	}
}
