/*
 * Turns enemy kills into weapon-enhance drops and running totals for a quest. Setup keeps the
 * quest's parameter boxes and builds one log entry per enhance category under the in-game grid.
 * When an enemy dies, the matching box's stats are split across one drop per model id. Catching a
 * drop adds its stats to the InGameManager result totals, and the log entries animate toward the
 * new totals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_InGameWeaponEnhance : QuestTypeEventListener
{
	public class Item : global::Item
	{
		public WeaponModel.WeaponEnhanceCategory category = 0;

		public int[] weaponEnhanceParams = new int[(int)WeaponModel.WeaponEnhanceCategory.CategoryNum];

		/// <summary>
		/// The stats start as the whole box's values, and CreateDropItemAll divides them
		/// afterwards; category stays 0 until the caller sets it.
		/// </summary>
		public Item(QuestGenerateModel.EnemyParamBox param)
		{
			weaponEnhanceParams[(int)WeaponModel.WeaponEnhanceCategory.Attack] = (int)param.atk;
			weaponEnhanceParams[(int)WeaponModel.WeaponEnhanceCategory.Defense] = (int)param.def;
			weaponEnhanceParams[(int)WeaponModel.WeaponEnhanceCategory.Critical] = (int)param.hit;
			weaponEnhanceParams[(int)WeaponModel.WeaponEnhanceCategory.ElementAttack] = (int)param.elemAtk;
		}
	}

	/// <summary>
	/// DropアイテムのmodelのベースとなるID。
	/// このアイテムのmodelIdsにはこの値以上のmodelIdsが設定される。
	/// また、DropアイテムのmodelIdから逆算してWeaponCategoryを割り出す。
	/// </summary>
	const int DROP_ITEM_MODEL_BASE_ID = 635910;
	const string DROP_ITEM_SE_NAME = "dl_weaponrune_get";

	[SerializeField]
	UnityEngine.Object m_itemObj;

	UI_InGameWeaponEnhanceLog[] m_items = new UI_InGameWeaponEnhanceLog[(int)WeaponModel.WeaponEnhanceCategory.CategoryNum];

	UIGrid m_rootGrid;

	QuestGenerateModel.EnemyParamBox[] m_paramBoxes;

	public override void Setup(QuestGenerateModel.Param generate)
	{
		// Setup must run before GetPreloadPaths and OnCharacterDeath, because both read these
		// boxes.
		m_paramBoxes = generate.paramBoxs;

		m_rootGrid = Singleton<InGameManager>.I.InGameUI.weaponEnhanceRoot.GetComponent<UIGrid>();

		for ( int i = 0 ; i < (int)WeaponModel.WeaponEnhanceCategory.CategoryNum ; i++ )
		{
			m_items[i] = UI_Util.CreateUI<UI_InGameWeaponEnhanceLog>(m_rootGrid.transform);
			m_items[i].Setup((WeaponModel.WeaponEnhanceCategory)i, generate);
		}
		
		m_rootGrid.Reposition();
	}

	public override List<string> GetPreloadPaths()
	{
		List<string> paths = new List<string>();

		foreach ( QuestGenerateModel.EnemyParamBox box in m_paramBoxes )
		{
			foreach ( XorInt modelId in box.modelIds )
			{
				string path = ItemModel.GetModelPath((int)modelId);
				paths.Add(path);
			}
		}
		paths.Add(AssetModel.Sound.GetAssetPath(DROP_ITEM_SE_NAME));

		return paths;
	}

	public override GameObject GetDropItemPoint(DropItem dropItem)
	{
		// The cast assumes the drop's m_Item is this nested Item, as CreateDropItem sets it; the
		// item's category picks the log entry whose point is returned.
		Item item = (Item)dropItem.m_Item;
		return m_items[(int)item.category].GetDropItemPoint();
	}

	public override void OnUpdateTime()
	{
		if(Singleton<InGameManager>.I.IsDuringPause){ return; }
		for(int i = 0; i < (int)WeaponModel.WeaponEnhanceCategory.CategoryNum; i++)
		{
			m_items[i].OnUpdateTime();
		}
	}

	public override void OnCharacterDeath(Character chara)
	{
		int dropId = (int)chara.stageEnemyData.param.paramBoxId;

		// Array.Find gives null when no box has this id. That case, or a box with no model ids,
		// drops nothing and adds nothing to the result.
		var data = Array.Find(m_paramBoxes, (d) => { return (int)d.boxId == dropId; });

		if(data == null || Util.Empty(data.modelIds)) { return; }

        CreateDropItemAll(data, chara.GetCenterPosition());

		Singleton<InGameManager>.I.result.paramBoxIds.Add((XorInt)dropId);
	}

	public override void OnCatchItem(global::Item item_)
	{
		Item item = (Item)item_;
		int category = (int)item.category;

		for ( int i = 0 ; i < (int)WeaponModel.WeaponEnhanceCategory.CategoryNum ; i++ )
		{
            // Totals build up over every caught drop, and every entry gets its new total, even for
            // categories this drop left unchanged.
            int paramValue = (int)Singleton<InGameManager>.I.result.weaponEnhanceParams[i] + item.weaponEnhanceParams[i];
            Singleton<InGameManager>.I.result.weaponEnhanceParams[i] = (XorInt)paramValue;
            m_items[i].StoreValue(paramValue);
		}

		if(Util.Within(m_items, category))
		{
			m_items[category].Popup();
		}

		// The sound plays only in the Playing state, but the totals above are added either way.
		if(Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Playing)
		{
			Singleton<SoundManager>.I.PlaySplitSE(DROP_ITEM_SE_NAME);
		}
	}

	private void CreateDropItemAll(QuestGenerateModel.EnemyParamBox dropData, Vector3 pos)
	{
		Item item = new Item(dropData);

		item.type = Refer.ItemType.EventPoint;
		// The first model id sets the first drop's category; each later drop takes the category of
		// its own model id.
		item.category = GetDropItemCategory((int)dropData.modelIds[0]);

		//先頭は余りを含めた計算を行う
		for ( int i = 0 ; i < (int)WeaponModel.WeaponEnhanceCategory.CategoryNum ; i++ )
		{
            int boxParam = item.weaponEnhanceParams[i];
			// The first drop gets the quotient plus the remainder, so the shares add up to the box
			// total. For example, attack 10 over 3 model ids gives 10/3 + 10%3 = 4 for the first
			// drop and 10/3 = 3 for each later drop, which totals 10.
			item.weaponEnhanceParams[i] = boxParam / Util.Size(dropData.modelIds) + boxParam % Util.Size(dropData.modelIds);
		}
		CreateDropItem(item, (int)dropData.modelIds[0], pos);

		for ( int modelIds = 1 ; modelIds < Util.Size(dropData.modelIds) ; modelIds++ )
		{
			item = new Item(dropData);

			item.type = Refer.ItemType.EventPoint;
			item.category = GetDropItemCategory((int)dropData.modelIds[modelIds]);

			for ( int i = 0 ; i < (int)WeaponModel.WeaponEnhanceCategory.CategoryNum ; i++ )
			{
				item.weaponEnhanceParams[i] /= Util.Size(dropData.modelIds);
			}
			CreateDropItem(item, (int)dropData.modelIds[modelIds], pos);
		}
	}

	private void CreateDropItem(Item item, int modelId, Vector3 pos)
	{
		// アイテムインスタンス取得
		DropItem dropItem = ((GameObject)UnityEngine.Object.Instantiate(m_itemObj)).GetComponent<DropItem>();

		dropItem.m_Item = item;

		// アイテムの位置等の設定
		dropItem.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
		dropItem.transform.position = pos;
		dropItem.transform.rotation = Quaternion.identity;

		string path = ItemModel.GetModelPath(modelId);
		// The model is loaded from the same path GetPreloadPaths listed, then parented and reset
		// under the drop's model transform.
		GameObject model = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(path)) as GameObject;
		model.transform.SetParentAndReset(dropItem.model);

		// The drop is spawned either way, but it is registered with StageManager only when that
		// singleton exists.
		if(Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.dropItems.Add(dropItem);
		}
	}

	private WeaponModel.WeaponEnhanceCategory GetDropItemCategory(int boxId)
	{
		// Each block of ten model ids above DROP_ITEM_MODEL_BASE_ID maps to one category. For
		// example, base + 25 gives 25/10 = 1. The value passed in is a model id, despite the
		// parameter name.
		var category = (WeaponModel.WeaponEnhanceCategory)((boxId - DROP_ITEM_MODEL_BASE_ID) / 10);
		// Results outside 0 to CategoryNum-1 fall back to Attack. Integer division truncates
		// toward zero, so ids just below the base give 0.
		if(0 > (int)category || (int)category >= (int)WeaponModel.WeaponEnhanceCategory.CategoryNum)
		{
			category = WeaponModel.WeaponEnhanceCategory.Attack;
		}
		return category;
	}
}
