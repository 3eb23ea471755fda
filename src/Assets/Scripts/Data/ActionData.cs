/*
 * Holds the data for one action: an animation name, a loop flag, a duration and a list of timed
 * events, each carrying a hit box, an effect, an SE ID and a list of executers. The Get…List and
 * Get…Ids methods walk every event's executers, hand each one to an OrderingActionTable and append
 * the results to a list. At run time, UpdateTime must run each frame before UpdateAnime or
 * GetCurrentEvents, because both read the old/now timer pair it shifts. GetAddDeltaTime produces
 * the next timer value, and CopyFrom rebuilds the events using the Hit and Effect Clone methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクション情報.
/// </summary>
[System.Serializable]
public class ActionObject
{
	public ActionObject()
	{
	}

	[System.Serializable]
	public class Hit : ICloneable
	{
		public Hit()
		{
		}

		/// <summary>
		/// 判定の有効時間.
		/// </summary>
		public float time = 0.05f;

		/// <summary>
		/// 判定のタイプ.
		/// </summary>
		public string type = string.Empty;

		/// <summary>
		/// 判定の大きさ.
		/// </summary>
		public Vector3 size = Vector3.one;

		/// <summary>
		/// 判定のオフセット.
		/// </summary>
		public Vector3 offset = Vector3.zero;

		/// <summary>
		/// 判定を生成する親の名前.
		/// </summary>
		public string parent = string.Empty;

		public object Clone()
		{
			// Copies field by field; Vector3 is a struct, so size and offset are copied by value
			// and the clone shares no mutable state with the source.
			Hit ret = new Hit();
			ret.type = this.type;
			ret.size = this.size;
			ret.offset = this.offset;
			ret.parent = this.parent;
			ret.time = this.time;
			return ret;
		}
	}	
	

	[System.Serializable]
	public class Effect : ICloneable
	{
		public Effect()
		{
		}

		public int id = -1;	//−1は無効.
		public bool onoff = true;
		public Vector3 offset = Vector3.zero;
		public Vector3 rotate = Vector3.zero;
		public Vector3 scale = Vector3.one;
		public string parent = string.Empty;
		public bool isDependPosition = true;
		public bool isDependRotation = true;
		public bool isDependScale = true;

		public object Clone()
		{
			Effect ret = new Effect();
			ret.id = this.id;
			ret.onoff = this.onoff;
			ret.offset = this.offset;
			ret.rotate = this.rotate;
			ret.scale = this.scale;
			ret.parent = this.parent;
			ret.isDependPosition = this.isDependPosition;
			ret.isDependRotation = this.isDependRotation;
			ret.isDependScale = this.isDependScale;
			return ret;
		}
	}
	

	[System.Serializable]
	public class Event
	{
		public Event()
		{
		}

		/// <summary>
		/// Compared by GetEvents against the half-open window (old timer, now timer], so an event
		/// fires on the frame whose timer first reaches it.
		/// </summary>
		[SerializeField]
		public float time = 0f;

		[SerializeField]
		public List<OrderingActionTable.Executer> actions = new List<OrderingActionTable.Executer>();

		/// <summary>
		/// あたり判定情報.
		/// </summary>
		[SerializeField]
		public Hit hit = new Hit();

		/// <summary>
		/// エフェクト情報.
		/// </summary>
		[SerializeField]
		public Effect effect = new Effect();

		/// <summary>
		/// SEID.
		/// </summary>
		[SerializeField]
		public string seID = string.Empty;

		/// <summary>
		/// あたり判定の有効時間のフラグ.
		/// </summary>
		private bool checkHitTimeFlag = false;

		/// <summary>
		/// このイベントで実行する処理が存在しうるかどうか
		/// </summary>
		/// <returns>例外は無い場合は存在しうる(true)を返し、存在しえないならfalseを返す.</returns>
		public bool HasExecutiveEffect()
		{
			// With low-memory mode off, every event counts as possibly executing. With it on, an
			// event passes only with an effect ID above 0 and either a non-empty hit type or at
			// least one executer.
			if (!Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode) return true;
			
			if (this.effect == null) return false;
			if (this.effect.id <= 0) return false;
			if (hit != null && !string.IsNullOrEmpty(hit.type)) return true;
			return !(this.actions == null || 0 >= this.actions.Count);
		}
	}

	/// <summary>
	/// モーションID.
	/// </summary>
	[SerializeField]
	public string m_name = string.Empty;
	
	/// <summary>
	/// アニメーション名.
	/// </summary>
	[SerializeField]
	public string animeName = string.Empty;

	/// <summary>
	/// ループフラグ.
	/// </summary>
	[SerializeField]
	public bool isLoop = false;

	/// <summary>
	/// イベント.
	/// </summary>
	[SerializeField]
	public List<Event> events = new List<Event>();
	
	/// <summary>
	/// モーションの時間.
	/// </summary>
	[SerializeField]
	public float time = 1f;

	
	/// <summary>
	/// 現在のタイマー.
	/// </summary>
	private float now_timer = -0.1f;
	
	/// <summary>
	/// 1フレーム前のタイマー.
	/// </summary>
	private float old_timer = -0.1f;


	/// <summary>
	/// エフェクトのIDを返す.
	/// </summary>
	/// <returns>The effect identifiers.</returns>
	/// <param name="oat">Oat.</param>
	public List<int> GetEffectIds(OrderingActionTable oat)
	{
		List<int> ret = new List<int>();

		foreach (Event e in this.events)
		{
			// Events rejected here contribute nothing: neither their own effect nor their
			// executers' effects are gathered.
			if (! e.HasExecutiveEffect()) continue;
			
			// IDs of 0 or below are skipped; duplicates are not removed, so the same ID can appear
			// several times.
			if (e.effect != null && 0 < e.effect.id)
			{
				ret.Add(e.effect.id);
			}

			foreach (OrderingActionTable.Executer ex in e.actions)
			{
				ret.AddRange(oat.GetEffectIds(ex));
			}
		}
		
		return ret;
	}

	/// <summary>
	/// Unlike GetEffectIds, this does not apply the HasExecutiveEffect filter, so every event's
	/// executers are scanned.
	/// </summary>
	public List<int> GetBulletPrefabIds(OrderingActionTable oat) {
		List<int> ret = new List<int>();
		
		foreach (Event e in this.events)
		{
			foreach (OrderingActionTable.Executer ex in e.actions)
			{
				ret.AddRange(oat.GetBulletPrefabIds(ex));
			}
		}
		
		return ret;
	}

	/// <summary>
	/// モーションのIDを返す.
	/// </summary>
	/// <returns>The motion names.</returns>
	/// <param name="oat">Oat.</param>
	public List<string> GetMotionNames(OrderingActionTable oat)
	{
		List<string> ret = new List<string>();

		for (int i = 0; i < this.events.Count; ++i)
		{
			Event e = this.events[i];

			for (int j = 0; j < e.actions.Count; ++j)
			{
				OrderingActionTable.Executer ex = e.actions[j];
				ret.AddRange(oat.GetMotionNames(ex));
			}
		}
		
		return ret;
	}

	/// <summary>
	/// Appends to the caller's list without clearing it; each event's own seID comes before the
	/// names from its executers.
	/// </summary>
	public void GetSeNameList(OrderingActionTable oat, List<string> o_seNameList)
	{
		int eventCount = this.events.Count;

		int executeCount = 0;

		//Event
		for(int event_i = 0; event_i < eventCount; ++event_i)
		{
			//SE
			if(false == string.IsNullOrEmpty(this.events[event_i].seID))
			{
				o_seNameList.Add(this.events[event_i].seID);
			}
		
			//Event動作用Order
			executeCount = this.events[event_i].actions.Count;
			for(int order_i = 0; order_i < executeCount; ++order_i)
			{
				oat.GetSeNameList(this.events[event_i].actions[order_i], o_seNameList);
			}		
		}
	}

	public void GetBgmNameList(OrderingActionTable oat, List<string> o_BgmNameList)
	{
		int eventCount = this.events.Count;
		
		int executeCount = 0;
		
		//Event
		for(int event_i = 0; event_i < eventCount; ++event_i)
		{
			//Event動作用Order
			executeCount = this.events[event_i].actions.Count;
			for(int order_i = 0; order_i < executeCount; ++order_i)
			{
				oat.GetBgmNameList(this.events[event_i].actions[order_i], o_BgmNameList);
			}		
		}
	}

	public void GetImagePathList(OrderingActionTable oat, List<string> o_ImagePathList)
	{
		int eventCount = this.events.Count;
		
		int executeCount = 0;
		
		//Event
		for(int event_i = 0; event_i < eventCount; ++event_i)
		{
			//Event動作用Order
			executeCount = this.events[event_i].actions.Count;
			for(int order_i = 0; order_i < executeCount; ++order_i)
			{
				oat.GetImagePathList(this.events[event_i].actions[order_i], o_ImagePathList);
			}		
		}
	}

	/// <summary>
	/// カメラアニメーション名を取得.
	/// </summary>
	/// <param name="oat">Oat.</param>
	public void GetCameraAnimationNameList(OrderingActionTable oat, List<string> o_cameraAnimeNameList)
	{
		foreach(Event e in this.events)
		{
			foreach(OrderingActionTable.Executer ex in e.actions)
			{
				oat.GetCameraAnimationNameList(ex, o_cameraAnimeNameList);
			}
		}
	}
	
	/// <summary>
	/// このオブジェクトから引数のオブジェクトをコピー
	/// </summary>
	/// <param name="src">元になるアクション</param>
	public void CopyFrom(OrderingActionTable oat, ActionObject src)
	{
		this.m_name = src.m_name;
		this.animeName = src.animeName;
		this.isLoop = src.isLoop;

		// イベントを全コピー
		this.events = new List<Event>();
		foreach (Event src_event in src.events)
		{
			Event new_event = new Event();
			new_event.time = src_event.time;
			// hit and effect of every source event must be non-null, since Clone is called on them
			// directly.
			new_event.hit = (Hit)src_event.hit.Clone();
			new_event.effect = (Effect)src_event.effect.Clone();
			new_event.seID = src_event.seID;
			
			new_event.actions = new List<OrderingActionTable.Executer>();
		
			foreach (OrderingActionTable.Executer exec in src_event.actions)
			{
				// Executers with an empty name, or a name the table does not resolve, are left out
				// of the copy.
				if(string.IsNullOrEmpty(exec.name))
					continue;

				OrderingActionTable.Executer tmp_exec = new OrderingActionTable.Executer();
				tmp_exec.name = exec.name;

				OrderingAction tmpOA = oat[tmp_exec.name];
				if(tmpOA == null)
					continue;

				// The array is sized from the action's declared Args count. List.CopyTo throws if
				// exec.args is longer. If it is shorter, the trailing slots stay null: Args count
				// 3 with args ["a","b"] gives ["a","b",null].
				string[] work = new string[tmpOA.Args.Count];

				exec.args.CopyTo(work);
				tmp_exec.args = new List<string>(work);

				new_event.actions.Add(tmp_exec);

			
			}
			this.events.Add(new_event);
		}
		// The timers are not copied, so the copy keeps its own playback position.
		this.time = src.time;
	}

	/// <summary>
	/// 時刻更新.
	/// </summary>
	/// <param name="update_time">Update_time.</param>
	public void UpdateTime(float update_time)
	{
		// Must run before UpdateAnime and GetCurrentEvents each frame; they compare this pair.
		this.old_timer = this.now_timer;
		this.now_timer = update_time;
	}
	
	/// <summary>
	/// アニメの更新.
	/// </summary>
	public void UpdateAnime(Character owner)
	{
		if (string.IsNullOrEmpty(this.animeName))
		{
			return;
		}

		// アクションの最初のコマは強制的にアニメを最初からに設定
		if (this.old_timer < 0 || this.now_timer < this.old_timer)
		{
			owner.ActionPlayAnime(this.animeName, this.now_timer);
		}
	}
	
	/// <summary>
	/// アニメを再開.
	/// </summary>
	public void ResumeAnime(Character owner, float time)
	{
		// Stops all animations on the owner, replays this one, then seeks to the given time if the
		// state exists.
		owner.animation.Stop();
		owner.PlayAnime(this.animeName);

		AnimationState anime = owner.animation[this.animeName];
		if (anime != null)
		{
			anime.time = time;
		}
	}

	/// <summary>
	/// 加算後のタイマーを返す.
	/// </summary>
	/// <returns>The add delta time.</returns>
	/// <param name="timer">Timer.</param>
	/// <param name="baseSpeed">Base speed.</param>
	public float GetAddDeltaTime(float timer, float baseSpeed)
	{
		// With time 1, timer 0.95, delta 0.1 and speed 1, now is 1.05 and a looping action wraps
		// to 0.05. Only one period is subtracted, and non-looping actions are not clamped, so the
		// result can exceed time.
		float now = timer + Singleton<TimeManager>.I.DeltaTime3D * baseSpeed;
		if (this.isLoop && this.time <= now)
		{
			now -= this.time;
		}
	
		return now;
	}

	/// <summary>
	/// 現在のイベントの取得（1フレーム前を含む範囲）.
	/// </summary>
	public List<Event> GetCurrentEvents()
	{
		// Uses the window from the previous frame's timer to the current one, so events between
		// frames are not missed.
		return this.GetEvents(this.old_timer, this.now_timer);
	}

	/// <summary>
	/// イベントの取得.
	/// </summary>
	public List<Event> GetEvents(float old_time, float now_time)
	{
		List<Event> ret = new List<Event>();
		
		// When old_time equals now_time, the window is empty and nothing is returned.
		if (old_time <= now_time)
		{
			foreach (Event e in this.events)
			{
				if (old_time < e.time && e.time <= now_time)
				{
					ret.Add(e);
				}
			}
		}
		else
		{
			// The timer has wrapped: the tail after old_time is collected first, then the head up
			// to now_time. With old 0.95 and now 0.05, events at 0.98 and 0.02 both fire, in that
			// order.
			foreach (Event e in this.events)
			{
				if (old_time < e.time)
				{
					ret.Add(e);
				}
			}

			// Within each pass, events come back in list order, not sorted by time.
			foreach (Event e in this.events)
			{
				if (e.time <= now_time)
				{
					ret.Add(e);
				}
			}
		}
		
		return ret;
	}

}
