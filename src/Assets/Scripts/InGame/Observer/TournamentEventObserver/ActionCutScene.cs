/*
 * Plays a cut scene from action tables with no characters. The calls run Initialize, AddListener,
 * StartLoad (loads backgrounds and camera animation, then calls the load listener), Setup (places
 * backgrounds under this object and makes one table copy per unit with an action name), then Play.
 * Each Update advances every unfinished table's timer through UpdateEffectAndSE and calls the play
 * listener once all tables have reached their total time. OnDestroy removes the effects the tables
 * made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクション表を使ったカットシーン（大会の結果発表など）.
/// 背景を読み込んで並べ、ユニットごとのアクション表のエフェクトとSEをこの下で再生する.
/// 全部のアクションが終わったら再生完了を知らせる.
/// </summary>
public class ActionCutScene : MonoBehaviour
{
	/// <summary>
	/// カットシーンの内容
	/// </summary>
	public class Data
	{
		/// <summary>
		/// 出るユニットと、そのアクション
		/// </summary>
		public class Unit
		{
			public UnitModel.Param unit;
			public string actionName;
		}

		public List<Unit> units = new List<Unit>();
		public string cameraAnimPath;
		public List<string> backgroundPathList = new List<string>();
	}

	/// <summary>並べた背景</summary>
	public List<GameObject> m_BackgroundObjList = new List<GameObject>();

	private Data m_Data;
	private Action m_OnCompleteLoad;
	private Action m_OnCompletePlay;
	/// <summary>
	/// m_Actions and m_Timers are parallel by index; Setup adds to both together.
	/// </summary>
	private List<ActionObjectTable> m_Actions = new List<ActionObjectTable>();
	private List<float> m_Timers = new List<float>();
	private bool m_IsPlaying;

	public void Initialize(Data data)
	{
		m_Data = data;
	}

	public void AddListener(Action onCompleteLoad, Action onCompletePlay)
	{
		// Added with +=, so repeated calls stack listeners rather than replace them.
		m_OnCompleteLoad += onCompleteLoad;
		m_OnCompletePlay += onCompletePlay;
	}

	/// <summary>
	/// 背景とカメラアニメを読み込む
	/// </summary>
	public void StartLoad()
	{
		List<string> paths = new List<string>();
		if (m_Data != null)
		{
			paths.AddRange(m_Data.backgroundPathList);
			if (!string.IsNullOrEmpty(m_Data.cameraAnimPath))
			{
				paths.Add(m_Data.cameraAnimPath);
			}
		}
		// The request is made even with no paths; the load listener runs from its callback.
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets) =>
		{
			Util.SafeInvoke(m_OnCompleteLoad);
		});
	}

	/// <summary>
	/// 背景を並べ、ユニットのアクション表を用意する
	/// </summary>
	public void Setup()
	{
		if (m_Data == null)
		{
			return;
		}
		foreach (string path in m_Data.backgroundPathList)
		{
			UnityEngine.Object res = Singleton<ResourceManager>.I.Load(path);
			GameObject obj = (res != null) ? (Instantiate(res) as GameObject) : null;
			if (obj == null)
			{
				continue;
			}
			obj.transform.SetParent(transform, false);
			m_BackgroundObjList.Add(obj);
		}
		foreach (Data.Unit u in m_Data.units)
		{
			if (string.IsNullOrEmpty(u.actionName))
			{
				continue;
			}
			UnityEngine.Object res = Singleton<CharacterManager>.I.LoadAction(u.actionName);
			// Each unit gets its own instantiated copy, so segment state and effect lists are not
			// shared between units.
			ActionObjectTable aot = (res != null) ? (Instantiate(res) as ActionObjectTable) : null;
			if (aot != null)
			{
				m_Actions.Add(aot);
				m_Timers.Add(0f);
			}
		}
	}

	public void Play()
	{
		m_IsPlaying = true;
		// Timers are reset so Play can replay from the start.
		for (int i = 0; i < m_Timers.Count; ++i)
		{
			m_Timers[i] = 0f;
		}
	}

	private void Update()
	{
		if (!m_IsPlaying)
		{
			return;
		}
		bool isEnd = true;
		for (int i = 0; i < m_Actions.Count; ++i)
		{
			float timer = m_Timers[i];
			// UpdateEffectAndSE never clamps the timer, so this check is what finishes a table:
			// with a total of 3.0, a timer of 3.02 is skipped.
			if (timer >= m_Actions[i].GetActionTime())
			{
				continue;
			}
			m_Actions[i].UpdateEffectAndSE(transform, ref timer);
			m_Timers[i] = timer;
			isEnd = false;
		}
		// With no tables the play listener runs on the first Update after Play.
		if (isEnd)
		{
			m_IsPlaying = false;
			Util.SafeInvoke(m_OnCompletePlay);
		}
	}

	private void OnDestroy()
	{
		foreach (ActionObjectTable aot in m_Actions)
		{
			aot.DestroyAllEffects(null);
		}
		m_Actions.Clear();
	}
}
