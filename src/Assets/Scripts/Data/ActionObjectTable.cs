/*
 * Plays an ordered list of ActionObject segments against one timer measured from the start of the
 * whole table. Each call maps the timer to a segment and a local time inside it, runs that
 * segment's current events (attack collision, effect, SE, ordering-action commands), and returns
 * the advanced timer for the caller to keep and pass back next frame. The caller owns the timer;
 * this object keeps only which segment was last reported, reset to -1 when the last segment
 * finishes. Effects made during playback are remembered so DestroyAllEffects can remove them
 * together. The remaining methods walk every event's commands through orderingActionTable to list
 * the IDs and names of the resources they use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクション（攻撃・演出）の再生表. ActionObject を順に再生し、
/// 各イベントの時刻に判定・エフェクト・SE・命令(OrderingAction)を実行する.
/// タイマーは表の先頭からの経過時間.
/// </summary>
public class ActionObjectTable : ScriptableObject
{
	/// <summary>
	/// 命令と、その実行データの組
	/// </summary>
	public class ExecData
	{
		public OrderingAction orderingAction;
		public OrderingActionTable.Executer executer;
	}

	/// <summary>
	/// 命令の表.
	/// </summary>
	[SerializeField]
	public OrderingActionTable orderingActionTable;

	/// <summary>
	/// 再生するアクション（順番に再生する）.
	/// </summary>
	[SerializeField]
	public List<ActionObject> actionObjects = new List<ActionObject>();

	/// <summary>
	/// 再生中にターゲットの方を向くか.
	/// </summary>
	[SerializeField]
	public bool isLookTarget = true;

	/// <summary>
	/// エフェクトだけ再生する（アニメ・判定・行動状態を動かさない）.
	/// </summary>
	public bool EffectMode { get; set; }

	/// <summary>
	/// 最後まで再生した時.
	/// </summary>
	public event Action<Character> OnActionEnd;

	/// <summary>
	/// 再生中のアクション.
	/// </summary>
	public ActionObject currentActionObj { get; private set; }

	public List<ActionObject> ActionObjects
	{
		get { return this.actionObjects; }
	}

	/// <summary>
	/// -1 means no segment has been reported yet; UpdateActionObject compares against it so
	/// onChangeCurrentAction fires only when the segment changes, including the first frame after
	/// EndAction.
	/// </summary>
	private int currentIndex = -1;
	/// <summary>
	/// Holds every effect added through AddActionEffectController, null entries and duplicates
	/// excluded, until DestroyAllEffects.
	/// </summary>
	private List<EffectController> effects = new List<EffectController>();

	/// <summary>
	/// 全体の時間.
	/// </summary>
	public float GetActionTime()
	{
		// A plain sum of segment times, so a looping segment counts once by its time value.
		float total = 0f;
		for (int i = 0; i < this.actionObjects.Count; ++i)
		{
			total += this.actionObjects[i].time;
		}
		return total;
	}

	/// <summary>
	/// timer の時点で再生しているアクションの番号と、その中での時刻.
	/// </summary>
	private int FindActionIndex(float timer, out float localTime)
	{
		float start = 0f;
		for (int i = 0; i < this.actionObjects.Count; ++i)
		{
			ActionObject ao = this.actionObjects[i];
			// The last segment catches any timer past the end, so localTime can exceed its time.
			// With times 1.0 and 2.0: timer 1.5 gives index 1 and localTime 0.5; timer 5 gives
			// index 1 and localTime 4. -1 comes back only for an empty list.
			if (timer < start + ao.time || i == this.actionObjects.Count - 1)
			{
				localTime = timer - start;
				return i;
			}
			start += ao.time;
		}
		localTime = 0f;
		return -1;
	}

	private float GetStartTime(int index)
	{
		float start = 0f;
		// Sum of the times of the segments before index; an index at or past the count gives the
		// whole table time.
		for (int i = 0; i < index && i < this.actionObjects.Count; ++i)
		{
			start += this.actionObjects[i].time;
		}
		return start;
	}

	/// <summary>
	/// 1フレーム進めて、その間のイベントを実行する. 進めた後のタイマーを返す.
	/// 最後まで再生したら行動状態を終わりにして OnActionEnd を呼ぶ.
	/// </summary>
	public float UpdateActionObject(Character owner, ActionSkillTable.Data skill, float timer, bool isOutGameEffect, Action<string> onChangeCurrentAction)
	{
		// An empty table ends at once and returns the timer unchanged.
		if (this.actionObjects.Count == 0)
		{
			this.EndAction(owner);
			return timer;
		}

		float localTime;
		int index = this.FindActionIndex(timer, out localTime);
		ActionObject ao = this.actionObjects[index];
		if (index != this.currentIndex)
		{
			this.currentIndex = index;
			this.currentActionObj = ao;
			if (onChangeCurrentAction != null)
			{
				onChangeCurrentAction(ao.m_name);
			}
		}

		// The local time is set before GetCurrentEvents is read, so the events come from this
		// frame's position.
		ao.UpdateTime(localTime);
		if (!this.EffectMode && owner != null)
		{
			ao.UpdateAnime(owner);
		}
		foreach (ActionObject.Event e in ao.GetCurrentEvents())
		{
			this.ExecEvent(owner, skill, e, isOutGameEffect);
		}

		// The returned timer is the segment's start time plus the advanced local time, so it stays
		// in table time rather than segment time.
		float next = ao.GetAddDeltaTime(localTime, 1f);
		// A looping segment skips the end check below, so a looping last segment never reaches
		// EndAction from here.
		if (ao.isLoop)
		{
			return this.GetStartTime(index) + next;
		}
		// On the last segment's final step the local time is clamped to its end and events are run
		// once more there, so events placed at the very end still fire. With times 1 and 2, a step
		// from 1.95 to 2.05 runs events at 2, ends, and returns 3.
		if (index == this.actionObjects.Count - 1 && next >= ao.time)
		{
			ao.UpdateTime(ao.time);
			foreach (ActionObject.Event e in ao.GetCurrentEvents())
			{
				this.ExecEvent(owner, skill, e, isOutGameEffect);
			}
			this.EndAction(owner);
			return this.GetStartTime(index) + ao.time;
		}
		return this.GetStartTime(index) + next;
	}

	/// <summary>
	/// Clears the acting mode only for real playback with an owner; OnActionEnd is still called
	/// with a null owner.
	/// </summary>
	private void EndAction(Character owner)
	{
		this.currentIndex = -1;
		if (!this.EffectMode && owner != null)
		{
			owner.ActingAction = Character.ActingActionMode.None;
		}
		if (this.OnActionEnd != null)
		{
			this.OnActionEnd(owner);
		}
	}

	/// <summary>
	/// イベントを実行する（判定・エフェクト・SE・命令）.
	/// </summary>
	private void ExecEvent(Character owner, ActionSkillTable.Data skill, ActionObject.Event e, bool isOutGameEffect)
	{
		// With no owner there is no root, so no effect is created from here.
		Transform root = owner != null ? owner.myTransform : null;

		if (!this.EffectMode && owner != null && e.hit != null && !string.IsNullOrEmpty(e.hit.type)
			&& owner.currentAttack != null && owner.IsEnableCreateAttackBoxCollision(skill, e.hit))
		{
			AttackCollision.CreateAttackBoxCollision(owner, owner.currentAttack, e.hit);
		}

		if (root != null)
		{
			this.CreateEffect(root, e.effect, owner);
		}

		if (!string.IsNullOrEmpty(e.seID) && Singleton<SoundManager>.IsValid())
		{
			Singleton<SoundManager>.I.PlaySE(e.seID);
			// The SE event is sent only for in-game playback tied to an owner; plain PlaySE runs
			// in every case.
			if (owner != null && !isOutGameEffect)
			{
				Singleton<SoundManager>.I.SendPlaySeEvent(owner, e.seID);
			}
		}

		if (owner != null && this.orderingActionTable != null && e.actions != null)
		{
			this.orderingActionTable.OnExec(e.actions, owner.gameObject, !this.EffectMode);
		}
	}

	private void CreateEffect(Transform root, ActionObject.Effect effect, StageObject owner)
	{
		// Skips a missing effect, a non-positive id, an effect switched off, or no EffectManager.
		if (effect == null || effect.id <= 0 || !effect.onoff || !Singleton<EffectManager>.IsValid())
		{
			return;
		}
		Transform parent = root;
		if (!string.IsNullOrEmpty(effect.parent))
		{
			// The named parent is searched on the owner when there is one, otherwise under root;
			// if nothing is found the effect stays on root.
			Transform found = owner != null ? owner.SearchTransform(effect.parent) : FindChild(root, effect.parent);
			if (found != null)
			{
				parent = found;
			}
		}
		EffectController ec = Singleton<EffectManager>.I.Create(effect.id, parent);
		if (ec == null)
		{
			return;
		}
		// Offset, rotation and scale are applied as local values under the chosen parent.
		ec.Parent = parent;
		ec.LocalPosition = effect.offset;
		ec.LocalRotation = Quaternion.Euler(effect.rotate);
		ec.LocalScale = effect.scale;
		ec.isDependPosition = effect.isDependPosition;
		ec.isDependRotation = effect.isDependRotation;
		ec.isDependScale = effect.isDependScale;
		this.AddActionEffectController(ec);
	}

	private static Transform FindChild(Transform root, string name)
	{
		// Depth-first search that returns the first match, including root itself.
		if (root.name == name)
		{
			return root;
		}
		for (int i = 0; i < root.childCount; ++i)
		{
			Transform found = FindChild(root.GetChild(i), name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// 人物のいない演出用. エフェクトとSEだけを root の下で再生して timer を進める.
	/// </summary>
	public void UpdateEffectAndSE(Transform root, ref float timer)
	{
		// No owner here, so no collision, commands, acting mode or OnActionEnd. The timer is never
		// clamped at the end, so the caller must stop calling once it reaches GetActionTime.
		if (this.actionObjects.Count == 0)
		{
			return;
		}
		float localTime;
		int index = this.FindActionIndex(timer, out localTime);
		ActionObject ao = this.actionObjects[index];
		// Sets the current segment every call without a change callback.
		this.currentIndex = index;
		this.currentActionObj = ao;
		ao.UpdateTime(localTime);
		foreach (ActionObject.Event e in ao.GetCurrentEvents())
		{
			this.CreateEffect(root, e.effect, null);
			if (!string.IsNullOrEmpty(e.seID) && Singleton<SoundManager>.IsValid())
			{
				Singleton<SoundManager>.I.PlaySE(e.seID);
			}
		}
		timer = this.GetStartTime(index) + ao.GetAddDeltaTime(localTime, 1f);
	}

	/// <summary>
	/// 途中から再開する. timer の時点のアニメにして、それまでのイベントは実行済みにする.
	/// </summary>
	public void ResumeActionObject(Character owner, ActionSkillTable.Data skill, float timer)
	{
		if (this.actionObjects.Count == 0)
		{
			return;
		}
		float localTime;
		int index = this.FindActionIndex(timer, out localTime);
		ActionObject ao = this.actionObjects[index];
		this.currentIndex = index;
		this.currentActionObj = ao;
		ao.UpdateTime(localTime);
		ao.UpdateTime(localTime);
		if (!this.EffectMode && owner != null)
		{
			ao.ResumeAnime(owner, localTime);
		}
	}

	/// <summary>
	/// timer までのイベントの命令を強制的に実行する.
	/// isAbsolutePlay でなければ、強制実行してよい命令だけを実行する.
	/// </summary>
	public void ForceExecActionObject(Character owner, ActionSkillTable.Data skill, float timer, bool isAbsolutePlay)
	{
		if (this.orderingActionTable == null || owner == null)
		{
			return;
		}
		// Event times are local to their segment, so each is shifted by the running segment start.
		// With times 1 and 2, an event at 0.5 in segment 1 sits at 1.5 and runs for a timer of 1.5
		// or more.
		float start = 0f;
		for (int i = 0; i < this.actionObjects.Count; ++i)
		{
			ActionObject ao = this.actionObjects[i];
			foreach (ActionObject.Event e in ao.events)
			{
				if (start + e.time <= timer)
				{
					this.orderingActionTable.OnExec(e.actions, owner.gameObject, isAbsolutePlay);
				}
			}
			start += ao.time;
		}
	}

	/// <summary>
	/// 再生で作ったエフェクトとして覚えておく（DestroyAllEffects で消す）.
	/// </summary>
	public void AddActionEffectController(EffectController effectController)
	{
		// Null and already-listed controllers are ignored.
		if (effectController != null && !this.effects.Contains(effectController))
		{
			this.effects.Add(effectController);
		}
	}

	/// <summary>
	/// 再生で作ったエフェクトを全部消す.
	/// </summary>
	public void DestroyAllEffects(Character owner)
	{
		if (Singleton<EffectManager>.IsValid())
		{
			for (int i = 0; i < this.effects.Count; ++i)
			{
				if (this.effects[i] != null)
				{
					Singleton<EffectManager>.I.Destroy(this.effects[i]);
				}
			}
		}
		// The list is cleared even when EffectManager is unavailable, so effects not destroyed
		// then are no longer tracked.
		this.effects.Clear();
	}

	/// <summary>
	/// 命令を全部並べる.
	/// </summary>
	public List<ExecData> GetAllExecData()
	{
		// Order follows segments, then events, then executers; an executer whose name has no
		// action in the table is dropped.
		List<ExecData> ret = new List<ExecData>();
		if (this.orderingActionTable == null)
		{
			return ret;
		}
		foreach (ActionObject ao in this.actionObjects)
		{
			foreach (ActionObject.Event e in ao.events)
			{
				foreach (OrderingActionTable.Executer ex in e.actions)
				{
					OrderingAction oa = this.orderingActionTable.GetAction(ex.name);
					if (oa != null)
					{
						ret.Add(new ExecData { orderingAction = oa, executer = ex });
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 指定の関数のうち、表の中で最後に現れる呼び出しの引数を返す（無ければ空）.
	/// </summary>
	public List<object> FindLastFunctionArgs(string[] functionNames)
	{
		List<object> ret = new List<object>();
		List<object> work = new List<object>();
		foreach (ExecData data in this.GetAllExecData())
		{
			foreach (string name in functionNames)
			{
				// Every match replaces ret with a copy of work, because work is reused; so the
				// last match in table order wins, and ret stays empty when nothing matches.
				if (data.orderingAction.FindFunctionArgs(name, data.executer.args.ToArray(), ref work))
				{
					ret = new List<object>(work);
				}
			}
		}
		return ret;
	}

	public List<int> GetEffectIds()
	{
		List<int> ret = new List<int>();
		if (this.orderingActionTable == null)
		{
			return ret;
		}
		foreach (ActionObject ao in this.actionObjects)
		{
			foreach (int id in ao.GetEffectIds(this.orderingActionTable))
			{
				// Effect IDs are deduplicated here, unlike the bullet IDs below.
				if (!ret.Contains(id))
				{
					ret.Add(id);
				}
			}
		}
		return ret;
	}

	public List<int> GetBulletPrefabIds()
	{
		List<int> ret = new List<int>();
		if (this.orderingActionTable == null)
		{
			return ret;
		}
		foreach (ActionObject ao in this.actionObjects)
		{
			ret.AddRange(ao.GetBulletPrefabIds(this.orderingActionTable));
		}
		return ret;
	}

	public void GetSeNameList(List<string> o_seNameList)
	{
		if (this.orderingActionTable == null)
		{
			return;
		}
		foreach (ActionObject ao in this.actionObjects)
		{
			// Appends into the caller's list without removing duplicates.
			ao.GetSeNameList(this.orderingActionTable, o_seNameList);
		}
	}

	public void GetBgmList(List<string> o_bgmNameList)
	{
		if (this.orderingActionTable == null)
		{
			return;
		}
		foreach (ActionObject ao in this.actionObjects)
		{
			ao.GetBgmNameList(this.orderingActionTable, o_bgmNameList);
		}
	}

	public void GetImagePathList(List<string> o_imagePathList)
	{
		if (this.orderingActionTable == null)
		{
			return;
		}
		foreach (ActionObject ao in this.actionObjects)
		{
			ao.GetImagePathList(this.orderingActionTable, o_imagePathList);
		}
	}

	public void GetCameraAnimationNameList(List<string> o_cameraAnimeNameList)
	{
		if (this.orderingActionTable == null)
		{
			return;
		}
		foreach (ActionObject ao in this.actionObjects)
		{
			ao.GetCameraAnimationNameList(this.orderingActionTable, o_cameraAnimeNameList);
		}
	}
}
