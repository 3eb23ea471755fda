/*
 * Places a location marker on the map. Open stores the location and an entry callback, then
 * immediately builds a status mark from preloaded assets, and any collider entering the trigger
 * calls that callback. The mark is chosen from the current area's quests that belong to this
 * location. It is instantiated from the given AssetsModel under a child named "mark", or under
 * this transform if there is none, and spun about the Y axis each frame.
 */
using System;
using UnityEngine;

/// <summary>
/// 探索マップロケーション.
/// </summary>
public class AreaWalkLocation : MonoBehaviour
{
	/// <summary>
	/// 接触時コールバック
	/// </summary>
	private System.Action onEnterCallback = null;

	/// <summary>
	/// ロケーション情報.
	/// </summary>
	public LocationModel.Param location;

	public float status_mark_rot_spd = 90.0f;	/// マークが回転する速度

	/// アイコンのオブジェクト.
	private GameObject objMark = null;

	public void Open(LocationModel.Param in_location, AssetsModel assets, System.Action onEnter = null)
	{
		this.onEnterCallback = onEnter;

		this.location = in_location;

		//画像は遅延呼び出しじゃない。
		this.CreateMark(assets);
	}

	/// <summary>
	/// ロケーションマークを生成.
	/// </summary>
	private void CreateMark(AssetsModel assets)
	{
		// クエスト情報.
		AreaModel.Param area			= Singleton<GlobalDataManager>.I.m_CurrentArea;
		QuestModel.Param.Status status 	= QuestModel.Param.Status.Normal;
		bool isAllComplete				= false;		// そのロケーションの全てのクエストサブが終了しているか

		if(this.location != null)
		{
			var quests 		= area.questList.quests.FindAll((QuestModel.Param q) => {return q.locationId == this.location.locationId;});

			var statusNew	= quests.FindAll((QuestModel.Param q) => {return q.QuestStatus == QuestModel.Param.Status.New;});
			var statusClear	= quests.FindAll((QuestModel.Param q) => {return q.IsCleared;});
			var statusCleardHalf = quests.FindAll((QuestModel.Param q) => {return q.QuestStatus == QuestModel.Param.Status.ClearedHalfway;});
			var statusNoSeal = quests.FindAll((QuestModel.Param q) => {return ! q.IsComplete;});
			// Rules in order: no quests gives Normal, any New gives New, all cleared with none
			// incomplete gives ClearedComplete, and any ClearedHalfway gives ClearedHalfway;
			// otherwise the status is Normal. For example, three cleared quests with one
			// incomplete and none halfway stay Normal.
			status	= quests.Count == 0			? QuestModel.Param.Status.Normal :
					  statusNew.Count > 0		? QuestModel.Param.Status.New :
					  statusClear.Count >= quests.Count && statusNoSeal.Count <= 0? QuestModel.Param.Status.ClearedComplete :
					  statusCleardHalf.Count > 0		? QuestModel.Param.Status.ClearedHalfway :
					  QuestModel.Param.Status.Normal;
			var all_complete = quests.FindAll((q) => {return q.IsSubMissionComplete;});
			// True when every quest has completed its sub missions. With no quests it is trivially
			// true, but the status is then Normal and no mark is built.
			isAllComplete	= all_complete.Count == quests.Count;
		}

		// ステータスで選択.
		string failName	= string.Empty;
		switch(status)
		{
		case QuestModel.Param.Status.ClearedComplete:
			if(isAllComplete)
			{
				failName	= "mdl_location_mark_complete";
			}
			else
			{
				failName	= "mdl_location_mark_cleared";
			}
			break;

		case QuestModel.Param.Status.ClearedHalfway:
			failName	= "mdl_location_mark_cleared_question";
			break;

		// 未読マーク.
		case QuestModel.Param.Status.New:
			failName	= "mdl_location_mark_new";
			break;

		// ノーマル.
		default:
			break;
		}

		// マークが無ければ生成しない.
		if(string.IsNullOrEmpty(failName))
		{
			return ;
		}

		// アセットパス取得.
		string assetPath = "Area/" + area.areaId.ToString("000") + "/Prefabs/" + failName + ".prefab";

		// マーク生成.
		this.objMark				= (GameObject)Instantiate(assets.results[assetPath].asset);
		if(null != this.objMark)
		{
			// マーク.
			Transform lobj = this.SearchTransform("mark");
			if(null == lobj)
			{
				this.objMark.transform.parent		= base.transform;
			}
			else
			{
				this.objMark.transform.parent		= lobj;
			}
			this.objMark.transform.localRotation	= Quaternion.identity;
			this.objMark.transform.localPosition	= Vector3.zero;
			this.objMark.transform.localScale		= Vector3.one;
		}
	}

	public Transform SearchTransform(string name)
	{

		// Includes this object itself and returns the first transform whose name matches.
		Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();

		foreach(Transform child in children) 
		{
			if(child.name == name)
			{
				return child;
			}
		}

		return null;
	}
	

	public void Update()
	{
		if (null != this.objMark)
		{
			this.objMark.transform.Rotate(
				0f,
				Singleton<TimeManager>.I.DeltaTime3D * this.status_mark_rot_spd,
				0f);
		}
	}
	private void OnTriggerEnter(Collider collider)
	{
        if (null != this.onEnterCallback)
		{
            this.onEnterCallback();
		}
	}
}
