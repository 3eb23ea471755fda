/*
 * Runs an AI definition on one character. SetAIController copies the assigned asset, gives every
 * action and condition this component as owner, calls their OnAwake, then enters the default
 * state. Entering a state calls OnEnter on the conditions of its transitions and then Enter on its
 * actions. Each frame, Update counts down timers, runs unfinished actions and checks transitions
 * that have no event name, while the Invoke methods check only transitions bound to their event.
 * Timers, counters and named values live in dictionaries on this component, not in the AI copy.
 */
namespace AISystem
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// AIController をキャラクター上で動かすコンポーネント.
	/// ステートに入るとアクションを実行し、遷移の条件が揃えば次のステートへ移る.
	/// </summary>
	public class AIRuntimeController : MonoBehaviour
	{
		/// <summary>
		/// Transitions match these names through their eventName; InvokeMessageTrriger also accepts
		/// any other string as an event name.
		/// </summary>
		public const string EVENT_DAMAGE = "OnDamage";
		public const string EVENT_FORCE_CHARACTER_TO_IDLE = "OnForceCharacterToIdle";
		public const string EVENT_SET_INTO_GROUND = "OnSetIntoGround";
		public const string EVENT_SET_ON_GROUND = "OnSetOnGround";
		public const string EVENT_STAGE_IN = "OnStageIn";
		public const string EVENT_VARIABLE_SET = "OnVariableSet";
		public const string DAMAGE_VALUE_KEY = "DamageValue";

		/// <summary>元のAI定義（アセット）.</summary>
		public AIController originalController;

		/// <summary>実行中のAI（originalController の複製）.</summary>
		[System.NonSerialized]
		public AIController controller;

		/// <summary>カウントダウンタイマー（秒）. 0 を過ぎると消える.</summary>
		public Dictionary<string, float> timers = new Dictionary<string, float>();
		/// <summary>経過時間カウンター（秒）.</summary>
		public Dictionary<string, float> timeCounters = new Dictionary<string, float>();
		/// <summary>名前つきの値（受けたダメージの合計 "DamageValue" など）.</summary>
		public Dictionary<string, int> randomValues = new Dictionary<string, int>();
		/// <summary>名前つきの抽選結果.</summary>
		public Dictionary<string, int> randomIndexs = new Dictionary<string, int>();

		private AIController.State m_currentState;
		/// <summary>
		/// Reused key buffer: Update copies dictionary keys here first, because timers and counters
		/// are changed while being walked.
		/// </summary>
		private List<string> m_keys = new List<string>();

		public AIController.State CurrentState { get { return m_currentState; } }

		private void Start()
		{
			// Skips the build when a controller was already set up before Start, so it is not
			// copied twice.
			if (controller == null && originalController != null) {
				SetAIController();
			}
		}

		/// <summary>originalController から実行用のAIを作り、最初のステートに入る.</summary>
		public void SetAIController()
		{
			// Releases any earlier copy first, so calling this again restarts the AI from its
			// default state.
			DestroyAIController();
			if (originalController == null) {
				return;
			}
			controller = originalController.CreateRuntimeCopy();
			foreach (var state in controller.states) {
				foreach (var action in state.actions) {
					action.owner = this;
					action.OnAwake();
				}
				foreach (var transition in state.transitions) {
					foreach (var condition in transition.conditions) {
						condition.owner = this;
						condition.OnAwake();
					}
				}
			}
			SetDefaultState();
		}

		public void DestroyAIController()
		{
			m_currentState = null;
			if (controller != null) {
				controller.DestroyRuntimeCopy();
				controller = null;
			}
		}

		public void SetDefaultState()
		{
			if (controller == null || controller.states.Count == 0) {
				m_currentState = null;
				return;
			}
			var state = controller.GetState(controller.defaultState);
			// A defaultState that names no state falls back to the first listed state.
			ChangeState(state != null ? state : controller.states[0]);
		}

		public void ChangeState(string stateName)
		{
			if (controller != null) {
				// An unknown name leaves no current state: Update then only ticks timers, and
				// events change nothing.
				ChangeState(controller.GetState(stateName));
			}
		}

		private void ChangeState(AIController.State state)
		{
			m_currentState = state;
			if (state == null) {
				return;
			}
			foreach (var transition in state.transitions) {
				foreach (var condition in transition.conditions) {
					condition.OnEnter();
				}
			}
			foreach (var action in state.actions) {
				action.Enter();
			}
		}

		private void Update()
		{
			// Timers lose the frame time and are removed once below zero. For example, 0.5 with
			// frames of 0.3 becomes 0.2, then -0.1 and is removed, while a value of exactly 0
			// lasts one more frame.
			float dt = Time.deltaTime;
			m_keys.Clear();
			m_keys.AddRange(timers.Keys);
			foreach (var key in m_keys) {
				float rest = timers[key] - dt;
				if (rest < 0f) {
					timers.Remove(key);
				} else {
					timers[key] = rest;
				}
			}
			m_keys.Clear();
			m_keys.AddRange(timeCounters.Keys);
			foreach (var key in m_keys) {
				timeCounters[key] += dt;
			}

			if (m_currentState == null) {
				return;
			}
			// Actions that called Finish get no more OnUpdate until their state is entered again.
			foreach (var action in m_currentState.actions) {
				if (!action.IsFinished) {
					action.OnUpdate();
				}
			}
			CheckTransitions(null);
		}

		/// <summary>eventName の遷移（null なら常時の遷移）の条件を判定し、揃っていれば移る.</summary>
		private bool CheckTransitions(string eventName)
		{
			if (m_currentState == null) {
				return false;
			}
			foreach (var transition in m_currentState.transitions) {
				bool isEvent = !string.IsNullOrEmpty(transition.eventName);
				// With no event, only transitions whose eventName is empty qualify; with an event,
				// only those with that exact name. The first qualifying transition in list order
				// whose conditions all pass wins, and one with no conditions always passes.
				if (eventName == null ? isEvent : transition.eventName != eventName) {
					continue;
				}
				bool valid = true;
				foreach (var condition in transition.conditions) {
					if (!condition.Validate()) {
						valid = false;
						break;
					}
				}
				if (valid) {
					ChangeState(transition.toState);
					return true;
				}
			}
			return false;
		}

		private void InvokeEvent(string eventName)
		{
			// A disabled component ignores events, just as its Update stops running.
			if (enabled) {
				CheckTransitions(eventName);
			}
		}

		public BaseParameter GetParameter(string name)
		{
			return controller != null ? controller.GetParameter(name) : null;
		}

		public int GetInt(string name)
		{
			var p = GetParameter(name) as IntParameter;
			// Returns 0 when there is no controller, no parameter of that name, or a parameter
			// that is not an IntParameter.
			return p != null ? p.Value : 0;
		}

		public void SetBool(string name, bool value)
		{
			var p = GetParameter(name) as BoolParameter;
			if (p != null) {
				p.Value = value;
			}
		}

		public AIAttribute GetAttribute(string name)
		{
			return controller != null ? controller.GetAttribute(name) : null;
		}

		public void InvokeDamage(DamageData damage)
		{
			int total;
			randomValues.TryGetValue(DAMAGE_VALUE_KEY, out total);
			// Adds the hit to the running total before the event fires, so the total already
			// includes it when damage transitions are checked; for example, 30 stored plus a hit
			// of 20 stores 50.
			randomValues[DAMAGE_VALUE_KEY] = total + damage.DamageValue;
			InvokeEvent(EVENT_DAMAGE);
		}

		public void InvokeForceCharacterToIdle()
		{
			InvokeEvent(EVENT_FORCE_CHARACTER_TO_IDLE);
		}

		public void InvokeSetIntoGround()
		{
			InvokeEvent(EVENT_SET_INTO_GROUND);
		}

		public void InvokeSetOnGround()
		{
			InvokeEvent(EVENT_SET_ON_GROUND);
		}

		public void InvokeStageIn()
		{
			InvokeEvent(EVENT_STAGE_IN);
		}

		public void InvokeVariableSet()
		{
			InvokeEvent(EVENT_VARIABLE_SET);
		}

		/// <summary>メッセージ名のイベントとして遷移を判定する.</summary>
		public void InvokeMessageTrriger(string message)
		{
			InvokeEvent(message);
		}

		private void OnDestroy()
		{
			DestroyAIController();
		}
	}
}
