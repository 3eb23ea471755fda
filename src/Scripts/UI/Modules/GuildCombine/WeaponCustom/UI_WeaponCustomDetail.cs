/*
 * Drives the center panel of the weapon-custom detail screen. Open stores the context and close
 * and description callbacks, hides all skill items, starts loading the 3D weapon model and then
 * runs Setup, which fills the name, skill items and gold cost. Refresh through IWeaponCustomDetail
 * swaps the context and reruns only Setup, so the model and item reset are kept. Lock toggles from
 * the skill items are forwarded as OnToggleSlotLock with this panel and the slot index, and
 * buttons report through m_OnClose with true for the custom button and false for anything else.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 武器カスタム 詳細画面の中央パネルの UI コントロール.
/// </summary>
public class UI_WeaponCustomDetail : MonoBehaviour, IWeaponCustomDetail
{
	[SerializeField] private UILabel	m_LabelName				= null;
	[SerializeField] private GameObject m_WeaponObjectParent	= null;
	[SerializeField] private List<UI_WeaponCustomDetailItem> m_SkillDetailItems = new List<UI_WeaponCustomDetailItem>();
	[SerializeField] private UILabel	m_LabelRequiredGold		= null;
	/// <summary>
	/// Captured in Awake so the required-gold label can go back to its normal color after being
	/// shown red.
	/// </summary>
	private Color						m_LabelRequiredGoldDefaultColor;
	[SerializeField] private UILabel	m_LabelCurrentGold		= null;

	private List<UI_WeaponSkillDetail.Skill> m_Skills = new List<UI_WeaponSkillDetail.Skill>();

	private WeaponCustomContext m_Context;

	
	private Action<bool> m_OnClose = null;
	private Action m_OnDescription = null;
	/// <summary>
	/// Starts with an empty handler so it can be raised without subscribers; OnDestroy sets it to
	/// null.
	/// </summary>
	public event Action<IWeaponCustomDetail, int> OnToggleSlotLock = (x, y) => { } ;

	/// <summary>
	/// Set only after the main model has been instantiated, so a failed load leaves it unchanged
	/// and the next call tries again.
	/// </summary>
	private string m_LastPathMain = string.Empty;
	private GameObject m_WeaponObject = null;
	private GameObject m_WeaponObjectSub = null;

	private WeaponModel.Param m_Weapon { get { return m_Context.weapon; } }

	public WeaponCustomContext context { get { return m_Context; } }

	void IWeaponCustomDetail.Refresh(WeaponCustomContext context)
	{
		m_Context = context;

		Setup();
	}

	#region MonoBehavior functions
	private void Awake()
	{
		m_LabelRequiredGoldDefaultColor = m_LabelRequiredGold.color;

		// Subscribed once here, so each item's toggle reaches OnToggleSlotLock with this panel and
		// that item's SlotIndex.
		m_SkillDetailItems.ForEach(item =>
			item.OnToggleSlotLock += x =>
				OnToggleSlotLock(this, x.SlotIndex));
	}

	private void OnDestroy()
	{
		if(m_WeaponObject != null)
		{
			GameObject.Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if(m_WeaponObjectSub != null)
		{
			GameObject.Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}
		m_LastPathMain = string.Empty;
		OnToggleSlotLock = null;
	}
	
	private void Update()
	{
		// 所持武器アニメーション回転
		if(m_Weapon == null || m_WeaponObject == null)
		{
			return;
		}
		// Spins 40 degrees per unit of DeltaTime3D; a delta of 0.5 turns the parent 20 degrees.
		m_WeaponObjectParent.transform.Rotate(0f, 40f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
	}
	#endregion

	public void Open(
						WeaponCustomContext context,
						Action<bool> onComplete = null,
						Action onDescription = null
					)
	{
		m_Context = context;
		m_OnClose = onComplete;
		m_OnDescription = onDescription;

		// Items are hidden before Setup so that only those with a skill are shown again.
		InitSkillDetailItems();
		LoadWeaponObject();

		Setup();
	}

	/// <summary>
	/// 各 UI 要素の初期化をかける.
	/// Open() 時と Refresh() 時に呼び出し.
	/// </summary>
	private void Setup()
	{
		var messageManager = Singleton<MessageManager>.I;
		this.m_LabelName.text = string.Format(
			messageManager.GetMessage(Message.Common_msg.WEAPON_SELL_NAME),
			m_Weapon.name);

		SetupSkills();
		SetupSkillDetailItems();
		SetupCustomCost();
	}

	private void Close()
	{
		if(m_OnClose != null)
		{
			m_OnClose(false);
		}
	}

	private void CustomStart()
	{
		if(m_OnClose != null)
		{
			m_OnClose(true);
		}
	}

	public void ForceClose()
	{
		Close();
	}

	private void Description()
	{
		if(m_OnDescription != null)
		{
			m_OnDescription();
		}
	}

	/// <summary>
	/// SkillDetailItems の初期化.
	/// スキル内容の表示の前に必要.
	/// </summary>
	private void InitSkillDetailItems()
	{
		// Each item gets its index and a null skill and is hidden.
		for(int i = 0, ii = this.m_SkillDetailItems.Count; i < ii; ++i)
		{
			var item = this.m_SkillDetailItems[i];
			if(item != null)
			{
				item.Setup(i, null, UI_WeaponCustomDetailItem.DisplayType.None);
				item.gameObject.SetActive(false);
			}
		}

	}

	/// <summary>
	/// スキル一覧から SkillDetailItems のセットアップ.
	/// </summary>
	private void	SetupSkillDetailItems()
	{
		// Only indices present in both lists are used: skills past the item count are dropped, and
		// an item whose skill is null stays hidden.
		for(int i = 0; i < m_Skills.Count; ++i)
		{
			var skill = m_Skills[i];
			if(skill != null && this.m_SkillDetailItems.Count > i)
			{
				var item = this.m_SkillDetailItems[i];
				if(item != null)
				{
					item.gameObject.SetActive(true);
					item.Setup(
						i,
						skill,
						m_Context.reachedMaxLockable,
						UI_WeaponCustomDetailItem.DisplayType.WeaponDetail);
				}
			}
		}
	}

	private void	SetupCustomCost()
	{
		// Adds up num of every cost whose type is 2 and shows it against the player's gold with
		// thousands separators; 1500 needed with 1200 held shows "1,500" in red.
		var gold = 0;
		m_Context.costs.ForEach(x =>
		{
			if(x.type == 2)
			{
				gold += x.num;
			}
		});

		var currentGold = Singleton<GlobalDataManager>.I.m_Player.status.gold;

		m_LabelRequiredGold.text = gold.ToString("#,0");
		m_LabelCurrentGold.text = currentGold.ToString("#,0");
		m_LabelRequiredGold.color = gold > currentGold ? Color.red : m_LabelRequiredGoldDefaultColor;
	}

	private void SetupSkills()
	{
		if(this.m_Skills == null)
		{
			this.m_Skills = new List<UI_WeaponSkillDetail.Skill>();
		}
	
		// Rebuilt from the current weapon on every Setup, so a refreshed context replaces the old
		// skills.
		this.m_Skills.Clear();
		this.m_Skills.AddRange(
			UI_WeaponSkillDetail.Skill.CreateCustomSkills(m_Weapon, null));
	}

	/// <summary>
	/// ボタンのイベント
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	public void	OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
			case "Button Custom":
				CustomStart();
				break;

			case "Button Description":
				Description();
				break;


			// Any button without a listed name closes the panel with false.
			default:
				Close();
				break;
		}
	}

	/// <summary>
	/// 所持武器を表示するかどうか.
	/// </summary>
	public void SetWeaponVisible(bool isVisible)
	{
		if(m_WeaponObjectParent != null)
		{
			m_WeaponObjectParent.gameObject.SetActive(isVisible);
		}
	}

	/// <summary>
	/// 所持武器オブジェクト生成
	/// </summary>
	private void LoadWeaponObject()
	{
		// Returns without loading when there is no weapon or no main model path, and a double
		// sword with no sub path loads nothing at all.
		if(m_Weapon == null)
		{
			return;
		}

		var pathMain = WeaponModel.GetModelPath(m_Weapon.appearanceId, false);
		if(pathMain == null)
		{
			return;
		}

		if(m_LastPathMain != pathMain)
		{
			var list = new List<string>();
			list.Add(pathMain);

			string pathSub = null;
			switch(m_Weapon.WeaponType)
			{
				case Refer.WeaponType.DoubleSword:
					pathSub = WeaponModel.GetModelPath(m_Weapon.appearanceId, true);
					if(pathSub == null)
					{
						return;
					}
					list.Add(pathSub);
					break;
				default:
					break;
			}

			// 古いやつを削除
			if(m_WeaponObject != null)
			{
				GameObject.Destroy(m_WeaponObject);
				m_WeaponObject = null;
			}
			if(m_WeaponObjectSub != null)
			{
				GameObject.Destroy(m_WeaponObjectSub);
				m_WeaponObjectSub = null;
			}


			Action<AssetsModel> action = (assets) =>
			{
				if(this != null)
				{
					// On a load error or a missing parent the callback returns, leaving
					// m_LastPathMain unchanged.
					if(assets.Error != App.Network.Error.None)
					{
						return;
					}

					if(m_WeaponObject != null)
					{
						GameObject.Destroy(m_WeaponObject);
						m_WeaponObject = null;
					}
					if(m_WeaponObjectSub != null)
					{
						GameObject.Destroy(m_WeaponObjectSub);
						m_WeaponObjectSub = null;
					}

					if(m_WeaponObjectParent == null)
					{
						return;
					}

					// メイン
					var obj = assets.results[pathMain].asset;
					if(obj == null)
					{
						return;
					}
					m_WeaponObject = GameObject.Instantiate(obj) as GameObject;
					m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
					Util.SetLayerInChildren(m_WeaponObject.transform, "SystemGUI");
					// The position, scale and rotation tables are indexed by the weapon type's
					// value minus one, so a type with value 1 uses row 0.
					m_WeaponObject.transform.localPosition = DataTableList.WeaponCustomDetailTables.WeaponPositionTable[(int)m_Weapon.WeaponType-1];
					m_WeaponObject.transform.localScale = DataTableList.WeaponCustomDetailTables.WeaponScaleTable[(int)m_Weapon.WeaponType-1];
					m_WeaponObject.transform.localRotation = DataTableList.WeaponCustomDetailTables.WeaponRotationTable[(int)m_Weapon.WeaponType-1];
					m_LastPathMain = pathMain;


					// サブ(双剣)
					switch(m_Weapon.WeaponType)
					{
						case Refer.WeaponType.DoubleSword:
							// pathSub was captured when the request was built, so this lookup uses
							// the same sub path that was requested.
							obj = assets.results[pathSub].asset;
							if(obj == null)
							{
								return;
							}
							m_WeaponObjectSub = GameObject.Instantiate(obj) as GameObject;
							m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
							Util.SetLayerInChildren(m_WeaponObjectSub.transform, "SystemGUI");
							m_WeaponObjectSub.transform.localPosition = DataTableList.WeaponCustomDetailTables.SubWeaponPositionTable[(int)m_Weapon.WeaponType-1];
							m_WeaponObjectSub.transform.localScale = DataTableList.WeaponCustomDetailTables.SubWeaponScaleTable[(int)m_Weapon.WeaponType-1];
							m_WeaponObjectSub.transform.localRotation = DataTableList.WeaponCustomDetailTables.SubWeaponRotationTable[(int)m_Weapon.WeaponType-1];
							break;
						default:
							break;
					}
				}
			};
			Singleton<ResourceManager>.I.LoadAsyncRequest(list, this, action, true, false, true);
		}
	}
}
