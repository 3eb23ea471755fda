/*
 * Describes an AI as data: named parameters, attributes and states, where each state holds actions
 * and transitions with conditions, plus the name of the default state. Lookups by name return the
 * first match or null. The asset itself is not run. CreateRuntimeCopy builds a copy with its own
 * parameter objects, attribute values, actions and conditions, so changes made for one character
 * touch neither the asset nor other characters. DestroyRuntimeCopy releases that copy.
 */
namespace AISystem
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// AIの定義（パラメータ・属性・ステート）. アセットとして読み込まれ、AIRuntimeController が複製して動かす.
	/// </summary>
	public class AIController : ScriptableObject
	{
		/// <summary>ステート: 入った時のアクションと、次のステートへの遷移.</summary>
		[System.Serializable]
		public class State
		{
			public string name;
			public List<BaseAction> actions = new List<BaseAction>();
			public List<Transition> transitions = new List<Transition>();
		}

		/// <summary>遷移: eventName が空なら毎フレーム、そうでなければそのイベントの時に条件を判定する.</summary>
		[System.Serializable]
		public class Transition
		{
			public string toState;
			public string eventName;
			public List<BaseCondition> conditions = new List<BaseCondition>();
		}

		public List<BaseParameter> parameters = new List<BaseParameter>();
		public List<AIAttribute> attributes = new List<AIAttribute>();
		public List<State> states = new List<State>();
		/// <summary>
		/// Looked up by name when the AI starts; if it names no state, the first listed state is
		/// used instead.
		/// </summary>
		public string defaultState;

		public BaseParameter GetParameter(string name)
		{
			// A null or empty name never matches, and null entries in the list are skipped.
			if (string.IsNullOrEmpty(name)) {
				return null;
			}
			for (int i = 0; i < parameters.Count; i++) {
				if (parameters[i] != null && parameters[i].name == name) {
					return parameters[i];
				}
			}
			return null;
		}

		public T GetParameter<T>(string name) where T : BaseParameter
		{
			return GetParameter(name) as T;
		}

		public AIAttribute GetAttribute(string name)
		{
			return attributes.Find(a => a.name == name);
		}

		public State GetState(string name)
		{
			return states.Find(s => s.name == name);
		}

		/// <summary>実行用の複製を作る. パラメータは実行中に書き換わるので一つずつ複製する.
		/// アクションと条件も持ち主（キャラクター）ごとの状態を持つので、ステートごと複製する.</summary>
		public AIController CreateRuntimeCopy()
		{
			var copy = Instantiate(this);
			copy.name = name;
			// States are rebuilt instead of shared with the asset: each action and condition goes
			// through Clone, a shallow member copy, so values such as an action's finished flag
			// belong to this copy alone.
			copy.states = states.ConvertAll(s => new State {
				name = s.name,
				actions = s.actions.ConvertAll(a => a.Clone()),
				transitions = s.transitions.ConvertAll(t => new Transition { toState = t.toState, eventName = t.eventName, conditions = t.conditions.ConvertAll(c => c.Clone()) })
			});
			copy.parameters = new List<BaseParameter>();
			foreach (var p in parameters) {
				if (p == null) {
					continue;
				}
				// Each parameter object is instantiated on its own so runtime writes land on the
				// copy; the name is restored because Instantiate appends a suffix to it, and null
				// entries are dropped.
				var cp = Instantiate(p);
				cp.name = p.name;
				copy.parameters.Add(cp);
			}
			copy.attributes = new List<AIAttribute>();
			foreach (var a in attributes) {
				copy.attributes.Add(new AIAttribute { name = a.name, CurValue = a.CurValue });
			}
			return copy;
		}

		/// <summary>
		/// Call only on a copy made by CreateRuntimeCopy, since this destroys the parameter objects
		/// the list holds and then this object.
		/// </summary>
		public void DestroyRuntimeCopy()
		{
			foreach (var p in parameters) {
				if (p != null) {
					Destroy(p);
				}
			}
			parameters.Clear();
			Destroy(this);
		}
	}
}
