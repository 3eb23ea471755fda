/*
 * A breakable object configured by a "key:value|key:value" string from its generate data. "BE"
 * sets an effect id, "BS" a sound name and "TE" a trigger with stage event ids. SetupQuestData
 * parses the triggers into pending id lists, which Start resolves to StageEvent instances from the
 * stage manager's object list. SetupQuestData must run before Start, because Start drops the
 * pending map. On death, or on damage from a player, the matching events are touched one fixed
 * update later, only while the stage is in its playing state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ==GenerateData.variable==
///   DataString = Pair + "|" + ･･･ + "|" + Pair;
/// 	Pair = Key + ":" + Value;
/// 
/// 
/// 
/// BreakableObjectEvent
/// 破壊できるオブジェクトでスクリプトでしか動かさないイベントなオブジェクト。
/// 
/// ※引数がある場合はアンダースコアを区切りにする。
/// </summary>
public class BreakableObjectEvent : BreakableObjectBase
{

	protected const string KEY_TRRIGER_EVENT = "TE";
	protected const string KEY_BREAKABLE_EFFECT_ID = "BE";
	protected const string KEY_BREAKABLE_SOUND_NAME = "BS";

	protected enum eTrrigerType : int
	{
		None				= 0,	// コマンド無し
		Death				,	// 死亡
		AttackPlayer		,	// プレイヤー攻撃を受けた
	}

	protected int breakableEffectId = 0;
	protected string breakableSoundName = string.Empty;
	/// <summary>
	/// Trigger ids waiting to be matched; set to null once Start has resolved them.
	/// </summary>
	private Dictionary<eTrrigerType, List<int>> preTrrigerEvents
		= new Dictionary<eTrrigerType, List<int>>();
	private Dictionary<eTrrigerType, List<StageEvent>> trrigerEvents
		= new Dictionary<eTrrigerType, List<StageEvent>>();

	/// <summary>
	/// Collects the distinct positive "BE" effect ids without building an object, so effects can be
	/// preloaded. For "BE:5|BE:5|BE:0" the result is [5].
	/// </summary>
	public static List<int> GetPreLoadEffectIds(InGameManager.PlacementObject placementObject)
	{
		List<int> effectIds = new List<int> ();

		if (placementObject == null) return effectIds;

		string csv = placementObject.generateData.variable;
		if (string.IsNullOrEmpty (csv)) return effectIds;

		string[] strCsv = csv.Split('|');
		for (int i = 0; i < strCsv.Count(); ++i)
		{
			var str = strCsv[i];
			string[] pair = str.Split (':');
			if(pair[0] == KEY_BREAKABLE_EFFECT_ID)
			{
				int id = 0;
				if(int.TryParse(pair[1], out id))
				{
					if(0 >= id) continue;
					if(effectIds.Contains(id)) continue;
					effectIds.Add(id);
				}
			}
		}
		return effectIds;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		
		InGameManager.PlacementObject placementObject = data;
		
		if(placementObject == null)	return;
		if(placementObject.generateData == null) return;
		SetParameter(placementObject.generateData.variable);
	}

	protected virtual void SetParameter( string csv )
	{
		if(string.IsNullOrEmpty(csv)) return;
		string[] strCsv = csv.Split('|');
		foreach(var str in strCsv)
		{
			if(string.IsNullOrEmpty(str)) continue;
			string[] pair = str.Split(':');
			// Entries that do not split into exactly two parts are ignored, so a value cannot
			// itself contain ':'.
			if(pair.Count() != 2) continue;
			if(string.IsNullOrEmpty(pair[0])) continue;
			if(string.IsNullOrEmpty(pair[1])) continue;
			SetParameter(pair[0], pair[1]);
		}
	}
	
	/// <summary>
	/// Returns true when the key was handled; a "BE" value that is not an integer falls through and
	/// returns false.
	/// </summary>
	protected virtual bool SetParameter( string key, string value )
	{
		switch(key)
		{
		case KEY_TRRIGER_EVENT:		PreAddTrriger(value);	return true;
		case KEY_BREAKABLE_SOUND_NAME:		breakableSoundName = value;	return true;
		case KEY_BREAKABLE_EFFECT_ID:
			int v = 0;
			if(int.TryParse(value, out v))
			{
				breakableEffectId = v;
				return true;
			}
			break;
		}
		
		return false;
	}

	private void PreAddTrriger(string trriger)
	{
		// A "TE" value reads "type_id_id…": "1_10_11" registers events 10 and 11 under Death (1),
		// and "2_7" registers event 7 under AttackPlayer.
		string[] args = trriger.Split('_');
		int trrigerInt = 0;
		eTrrigerType trrigerType = eTrrigerType.None;
		if(int.TryParse(args[0], out trrigerInt))
		{
			if(System.Enum.IsDefined(typeof(eTrrigerType), trrigerInt))
				trrigerType = (eTrrigerType)trrigerInt;
		}
		// Non-numeric, undefined or zero types are dropped along with their ids.
		if(trrigerType == eTrrigerType.None) return;
		if(preTrrigerEvents.ContainsKey(trrigerType) == false)
		{
			preTrrigerEvents.Add(trrigerType, new List<int>());
		}
		var stageEventIdList = preTrrigerEvents[trrigerType];

		// Takes every argument after the type; ids that fail to parse are skipped, and repeated
		// ids are added again.
		var stageEventIdArgs = args.Skip(1).Take(args.Count() - 1).ToArray();
		for(int i = 0; i < stageEventIdArgs.Count(); i++)
		{
			int stageEventID = 0;
			if(int.TryParse(stageEventIdArgs[i], out stageEventID))
			{
				stageEventIdList.Add(stageEventID);
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		// Matching waits until Start, when the stage objects are expected to be registered.
		foreach (var pair in preTrrigerEvents)
		{
			AddTrriger(pair.Key, pair.Value.ToArray());
		}
		preTrrigerEvents.Clear();
		preTrrigerEvents = null;
	}

	protected void AddTrriger(eTrrigerType t, int[] es)
	{
		if (trrigerEvents.ContainsKey (t) == false)
		{
			trrigerEvents.Add(t, new List<StageEvent>());
		}
		var list = trrigerEvents[t];

		var stageObjects = Singleton<StageManager>.I.stageObjects;
		// Every StageEvent whose EventID matches is added, so one id can bind several events.
		for(int i = 0; i < es.Count(); ++i)
		{
			int eventID = es[i];
			for(int j = 0; j < stageObjects.Count; ++j)
			{
				StageEvent ev = stageObjects[j] as StageEvent;
				if(ev == null) continue;
				if(ev.EventID != eventID) continue;
				list.Add(ev);
			}
		}
	}

	protected bool CheckTrriger(eTrrigerType t)
	{
		// Triggers fire only in the playing state and only for a type with at least one bound
		// event.
		if(!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) return false;
		if(trrigerEvents.ContainsKey(t) == false) return false;
		if(trrigerEvents[t].Count <= 0) return false;

		return true;
	}

	protected void TrrigerUpdate(eTrrigerType t, StageEvent.TouchCharacterType type = StageEvent.TouchCharacterType.None)
	{
		StartCoroutine(TrrigerUpdate_Impl(t, type));
	}
	
	protected IEnumerator TrrigerUpdate_Impl(eTrrigerType t, StageEvent.TouchCharacterType type = StageEvent.TouchCharacterType.None)
	{
		// Waiting one fixed update defers the events until after the current physics step.
		yield return new WaitForFixedUpdate();
		if(CheckTrriger(t) == false) yield break;
		var es = trrigerEvents[t];
		for(int i = 0; i < es.Count; i++)
		{
			var e = es[i];
			if((e == null)) continue;
			// Null or inactive events are skipped without being removed from the list.
			if(e.gameObject.activeInHierarchy == false) continue;
			e.TouchCharacter(type);
		}
	}

	public override void PlayBreakEffect()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll == false) return;
		if(breakableEffectId <= 0) return;

		// The effect is created by id alone, without passing this object's transform.
		Singleton<EffectManager>.I.Create(breakableEffectId);
	}

	public override void PlayBreakSE()
	{
		if (string.IsNullOrEmpty (breakableSoundName)) return;
		Singleton<SoundManager>.I.Play(breakableSoundName, true);
	}

	public override void Death ()
	{
		// Queued before base.Death runs; the coroutine then fires on the next fixed update.
		TrrigerUpdate(eTrrigerType.Death);
		base.Death();
	}

	protected override void OnDamaged(StageEvent.TouchCharacterType type)
	{
		base.OnDamaged(type);

		switch(type)
		{
		case StageEvent.TouchCharacterType.Player:
			TrrigerUpdate(eTrrigerType.AttackPlayer, StageEvent.TouchCharacterType.Player);
			break;
		}
	}
}
