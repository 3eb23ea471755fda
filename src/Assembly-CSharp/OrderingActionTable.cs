/*
 * Holds an ordered list of OrderingAction entries that can be looked up by position or by name. An
 * Executer (a name plus string arguments) runs the first action whose name matches, receiving a
 * target GameObject and the arguments as an array. The Get* and Find* queries pass one Executer to
 * every action in turn and merge what they report, either into a new list or by appending to a
 * list the caller supplies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OrderingActionTable : ScriptableObject
{
	[SerializeField]
	private List<OrderingAction> _actionList = new List<OrderingAction>();

	public List<OrderingAction> actionList
	{
		get
		{
			return this._actionList;
		}
		set
		{
			this._actionList = value;
		}
	}

	public void CopyFrom(OrderingActionTable src)
	{
		// The new list holds the same OrderingAction references, so adding or removing entries in
		// one table leaves the other alone, but the action objects themselves are shared.
		this._actionList = new List<OrderingAction>(src.actionList);
	}

	public OrderingAction this[int id]
	{
		get
		{
			// Throws for an id outside 0..Count-1, unlike the name indexer, which returns null.
			return this._actionList[id];
		}
	}

	/// <summary>
	/// Names listed here still execute when OnExec is called with isEnable false; every other name
	/// is skipped in that case.
	/// </summary>
	private static readonly string[] FORCE_EXEC_FUNC_NAMES = new string[]
	{
		"SetEnableExecAction"
	};

	public OrderingAction this[string name]
	{
		get
		{
			return this.GetAction(name);
		}
	}

	public List<string> Names
	{
		get
		{
			List<string> list = new List<string>();
			this._actionList.ForEach(delegate(OrderingAction act)
			{
				list.Add(act.name);
			});
			return list;
		}
	}

	/// <summary>
	/// Returns null when no action has the name; the range check rejects the -1 that
	/// GetIndexFromActionName returns in that case.
	/// </summary>
	public OrderingAction GetAction(string name)
	{
		int indexFromActionName = this.GetIndexFromActionName(name);
		if (0 <= indexFromActionName && indexFromActionName < this._actionList.Count)
		{
			return this._actionList[indexFromActionName];
		}
		return null;
	}

	/// <summary>
	/// Linear scan using string ==, so matching is exact and case-sensitive; if two actions share a
	/// name, the first index wins.
	/// </summary>
	public int GetIndexFromActionName(string name)
	{
		int num = 0;
		foreach (OrderingAction orderingAction in this._actionList)
		{
			if (orderingAction.name == name)
			{
				return num;
			}
			num++;
		}
		return -1;
	}

	public void OnExec(List<OrderingActionTable.Executer> exec, GameObject target, bool isEnable = true)
	{
		foreach (OrderingActionTable.Executer exec2 in exec)
		{
			this.OnExec(exec2, target, isEnable);
		}
	}

	/// <summary>
	/// An unknown name is ignored without error. For example, with isEnable false,
	/// "SetEnableExecAction" still runs, while any other name returns here.
	/// </summary>
	public void OnExec(OrderingActionTable.Executer exec, GameObject target, bool isEnable = true)
	{
		OrderingAction action = this.GetAction(exec.name);
		if (action == null)
		{
			return;
		}
		if (!isEnable && !Array.Exists<string>(OrderingActionTable.FORCE_EXEC_FUNC_NAMES, (string n) => n == exec.name))
		{
			return;
		}
		// A fresh array is built from args on every call.
		action.OnExec(target, exec.args.ToArray());
	}

	/// <summary>
	/// Results are concatenated in list order, and an action that returns null contributes nothing;
	/// duplicate ids across actions are kept.
	/// </summary>
	public List<int> GetEffectIds(OrderingActionTable.Executer exec)
	{
		List<int> list = new List<int>();
		foreach (OrderingAction orderingAction in this.actionList)
		{
			List<int> effectIds = orderingAction.GetEffectIds(exec);
			if (effectIds != null)
			{
				list.AddRange(effectIds);
			}
		}
		return list;
	}

	public List<int> GetBulletPrefabIds(OrderingActionTable.Executer exec)
	{
		List<int> list = new List<int>();
		foreach (OrderingAction orderingAction in this.actionList)
		{
			List<int> bulletPrefabIds = orderingAction.GetBulletPrefabIds(exec);
			if (bulletPrefabIds != null)
			{
				list.AddRange(bulletPrefabIds);
			}
		}
		return list;
	}

	public List<string> GetMotionNames(OrderingActionTable.Executer exec)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < this.actionList.Count; i++)
		{
			List<string> motionNames = this.actionList[i].GetMotionNames(exec);
			if (motionNames != null)
			{
				list.AddRange(motionNames);
			}
		}
		return list;
	}

	/// <summary>
	/// Appends to o_seNameList without clearing it, so the caller must supply the list and empty it
	/// first if it needs only this Executer's names.
	/// </summary>
	public void GetSeNameList(OrderingActionTable.Executer exec, List<string> o_seNameList)
	{
		int count = this.actionList.Count;
		for (int i = 0; i < count; i++)
		{
			this.actionList[i].GetSeNameList(exec, o_seNameList);
		}
	}

	public void GetBgmNameList(OrderingActionTable.Executer exec, List<string> o_bgmNameList)
	{
		int count = this.actionList.Count;
		for (int i = 0; i < count; i++)
		{
			this.actionList[i].GetBgmNameList(exec, o_bgmNameList);
		}
	}

	public void GetImagePathList(OrderingActionTable.Executer exec, List<string> o_ImagePathList)
	{
		int count = this.actionList.Count;
		for (int i = 0; i < count; i++)
		{
			this.actionList[i].GetImagePathList(exec, o_ImagePathList);
		}
	}

	public void GetCameraAnimationNameList(OrderingActionTable.Executer exec, List<string> o_cameraAnimeNameList)
	{
		foreach (OrderingAction orderingAction in this.actionList)
		{
			orderingAction.FindCameraAnimationNames(exec, o_cameraAnimeNameList);
		}
	}

	[Serializable]
	public class Executer : ICloneable
	{
		public string name = string.Empty;

		public List<string> args = new List<string>();

		/// <summary>
		/// The clone gets its own args list, so adding to or removing from it does not touch the
		/// original.
		/// </summary>
		public object Clone()
		{
			OrderingActionTable.Executer executer = new OrderingActionTable.Executer();
			executer.name = this.name;
			foreach (string arg in this.args)
			{
				executer.args.Add(arg);
			}
			return executer;
		}
	}
}
