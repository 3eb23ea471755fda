// A stand-in for the Unity engine (not Unity itself): legacy Animation and the Animator hold their clips,
// states and parameters; play time advances with the engine clock. No pose is applied (the art is missing,
// so clips that were not given a length last zero seconds).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal Animation m_Owner;
		float m_Time;
		WrapMode m_WrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_Owner = owner; this.clip = clip; this.name = name;
			m_WrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public float speed { get; set; } = 1f;
		/// <summary>
		/// The weight is only stored. With no pose to blend it changes nothing here, whereas Unity
		/// uses it to blend states on the same layer.
		/// </summary>
		public float weight { get; set; } = 1f;
		/// <summary>
		/// layer is an internal field here, so scripts cannot set it and states start on layer 0.
		/// In Unity, layer is a public property that scripts can set.
		/// </summary>
		internal int layer;
		public bool enabled { get { m_Owner.Tick(); return Playing; } set { m_Owner.Tick(); Playing = value; } }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
		public float time { get { m_Owner.Tick(); return m_Time; } set { m_Owner.Tick(); m_Time = value; } }
		public float normalizedTime { get { float l = length; return l > 0f ? time / l : 0f; } set { time = value * length; } }

		internal bool Playing;

		WrapMode Effective { get { return m_WrapMode != WrapMode.Default ? m_WrapMode : m_Owner.wrapMode; } }

		// 経過時間を進める。一度だけの再生は終わりで止まって巻き戻る
		internal void Advance(float dt)
		{
			if (!Playing) return;
			m_Time += dt * speed;
			WrapMode mode = Effective;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return;
			if (speed >= 0f ? m_Time >= length : m_Time <= 0f) { Playing = false; m_Time = 0f; }
		}
		internal void Rewind() { m_Time = 0f; }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
		[SerializeField] List<string> m_ClipNames = new List<string>();
		List<AnimationState> m_States;
		int m_StatesFor; // 状態を作った部品の ID (Instantiate の写しは作り直す)
		readonly Queue<AnimationState> m_Queue = new Queue<AnimationState>();
		WrapMode m_WrapMode;
		float m_LastTick = float.NaN;

		public bool playAutomatically { get; set; } = true;
		public AnimationCullingType cullingType { get; set; }
		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

		// 全状態の wrapMode もそろえる
		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; foreach (AnimationState s in States) s.wrapMode = value; }
		}

		List<AnimationState> States
		{
			get
			{
				if (m_States == null || m_StatesFor != GetInstanceID())
				{
					m_States = new List<AnimationState>();
					m_StatesFor = GetInstanceID();
					if (m_Clip != null && !m_Clips.Contains(m_Clip)) { m_Clips.Insert(0, m_Clip); m_ClipNames.Insert(0, m_Clip.name); }
					for (int i = 0; i < m_Clips.Count; i++)
						if (m_Clips[i] != null) m_States.Add(new AnimationState(this, m_Clips[i], i < m_ClipNames.Count ? m_ClipNames[i] : m_Clips[i].name));
				}
				return m_States;
			}
		}

		internal void Tick()
		{
			float now = Time.time;
			float dt = float.IsNaN(m_LastTick) ? 0f : now - m_LastTick;
			m_LastTick = now;
			if (dt <= 0f) return;
			bool wasPlaying = false;
			foreach (AnimationState s in States) { wasPlaying |= s.Playing; s.Advance(dt); }
			if (wasPlaying && !AnyPlaying() && m_Queue.Count > 0) Start(m_Queue.Dequeue(), PlayMode.StopSameLayer);
		}

		bool AnyPlaying() { foreach (AnimationState s in States) if (s.Playing) return true; return false; }

		public AnimationState this[string name]
		{
			get { foreach (AnimationState s in States) if (s.name == name) return s; return null; }
		}

		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		public int GetClipCount() { return States.Count; }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			States.Add(new AnimationState(this, clip, newName));
			m_Clips.Add(clip);
			m_ClipNames.Add(newName);
		}
		public void RemoveClip(string clipName)
		{
			AnimationState s = this[clipName];
			if (s == null) return;
			States.Remove(s);
			int i = m_ClipNames.IndexOf(clipName);
			if (i >= 0) { m_ClipNames.RemoveAt(i); m_Clips.RemoveAt(i); }
		}
		public void RemoveClip(AnimationClip clip)
		{
			States.RemoveAll(s => s.clip == clip);
			for (int i = m_Clips.Count - 1; i >= 0; i--) if (m_Clips[i] == clip) { m_Clips.RemoveAt(i); if (i < m_ClipNames.Count) m_ClipNames.RemoveAt(i); }
		}

		public bool isPlaying { get { Tick(); return AnyPlaying(); } }
		public bool IsPlaying(string name) { Tick(); AnimationState s = this[name]; return s != null && s.Playing; }

		void Start(AnimationState s, PlayMode mode)
		{
			foreach (AnimationState o in States)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.Playing = false; o.Rewind(); }
			if (!s.Playing) s.Rewind();
			s.Playing = true;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			if (m_Clip == null) return false;
			if (this[m_Clip.name] == null) AddClip(m_Clip, m_Clip.name);
			return Play(m_Clip.name, mode);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			Tick();
			AnimationState s = this[animation];
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			m_Queue.Clear();
			Start(s, mode);
			return true;
		}

		// 混ぜ合わせる姿勢がないので、切り替えは即時
		public void CrossFade(string animation) { Play(animation); }
		/// <summary>
		/// fadeLength is ignored and the switch is immediate, unlike Unity, which blends the new
		/// state in over that many seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
		/// <summary>
		/// This queues and returns the named state itself. Unity instead plays a queued copy of the
		/// state, so the state it returns is not the one found by name.
		/// </summary>
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			Tick();
			AnimationState s = this[animation];
			if (s == null) return null;
			if (queue == QueueMode.PlayNow || !AnyPlaying()) Start(s, PlayMode.StopSameLayer);
			else m_Queue.Enqueue(s);
			return s;
		}
		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation, queue); }

		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in States) { s.Playing = false; s.Rewind(); }
		}
		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) { s.Playing = false; s.Rewind(); }
		}
		public void Rewind() { foreach (AnimationState s in States) s.Rewind(); }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.Rewind(); }

		// 現在の時間の姿勢を当てる: 当てるアートがない
		public void Sample() { }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; internal set; } = new AnimationClip[0];
	}

	public sealed class AnimationClipPair
	{
		public AnimationClip originalClip;
		public AnimationClip overrideClip;
	}

	// 元の制御アセットのクリップを差し替える
	public sealed class AnimatorOverrideController : RuntimeAnimatorController
	{
		RuntimeAnimatorController m_Controller;
		AnimationClipPair[] m_Clips = new AnimationClipPair[0];

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				AnimationClip[] src = value != null ? value.animationClips : new AnimationClip[0];
				m_Clips = new AnimationClipPair[src.Length];
				for (int i = 0; i < src.Length; i++) m_Clips[i] = new AnimationClipPair { originalClip = src[i] };
				Refresh();
			}
		}

		public AnimationClipPair[] clips
		{
			get
			{
				AnimationClipPair[] copy = new AnimationClipPair[m_Clips.Length];
				for (int i = 0; i < copy.Length; i++) copy[i] = new AnimationClipPair { originalClip = m_Clips[i].originalClip, overrideClip = m_Clips[i].overrideClip };
				return copy;
			}
			set
			{
				if (value == null) return;
				foreach (AnimationClipPair p in value)
					foreach (AnimationClipPair m in m_Clips)
						if (p != null && m.originalClip == p.originalClip) m.overrideClip = p.overrideClip;
				Refresh();
			}
		}

		void Refresh()
		{
			AnimationClip[] a = new AnimationClip[m_Clips.Length];
			for (int i = 0; i < a.Length; i++) a[i] = m_Clips[i].overrideClip != null ? m_Clips[i].overrideClip : m_Clips[i].originalClip;
			animationClips = a;
		}
	}

	public class Avatar : Object
	{ }

	public struct AnimationInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public struct AnimatorStateInfo
	{
		internal int m_FullPath, m_Name, m_Tag;
		internal float m_NormalizedTime, m_Length;
		internal bool m_Loop;

		public int fullPathHash { get { return m_FullPath; } }
		public int nameHash { get { return m_FullPath; } }
		public int shortNameHash { get { return m_Name; } }
		public int tagHash { get { return m_Tag; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public bool loop { get { return m_Loop; } }

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			// ハッシュで再生された状態は完全パスのハッシュしか分からないことがあるので、ベースレイヤーの完全パスとも比べる
			return h == m_FullPath || h == m_Name || (name != null && name.IndexOf('.') < 0 && Animator.StringToHash("Base Layer." + name) == m_FullPath);
		}
		public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_Tag; }
	}

	// パラメータと現在の状態を持つ。制御用のアセットはないので、状態は動きのない長さ 1 秒の空の状態として進む
	public class Animator : Behaviour
	{
		/// <summary>
		/// Any hash is accepted, and an unknown one reads as 0 or false. Unity only knows the
		/// parameters declared by the controller and logs a warning for any other.
		/// </summary>
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		// 今の状態: 名前が分かるときは完全パスと短い名前のハッシュ、ハッシュで指定されたときは両方そのハッシュ
		int m_FullHash = StringToHash("Base Layer."), m_ShortHash = StringToHash("");
		float m_StateTime;
		float m_LastTick = float.NaN;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
		public float speed { get; set; } = 1f;

		static uint[] s_Crc;
		// 名前のハッシュ (CRC32)
		public static int StringToHash(string name)
		{
			if (s_Crc == null)
			{
				uint[] t = new uint[256];
				for (uint i = 0; i < 256; i++)
				{
					uint c = i;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[i] = c;
				}
				s_Crc = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		void Tick()
		{
			float now = Time.time;
			float dt = float.IsNaN(m_LastTick) ? 0f : now - m_LastTick;
			m_LastTick = now;
			if (dt > 0f && enabled) m_StateTime += dt * speed;
		}

		public void Update(float deltaTime) { Tick(); m_StateTime += deltaTime * speed; }

		public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_Floats[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { m_Ints[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_Ints[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }
		public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }
		// トリガーは使われるまで立ったままの真偽値
		public void SetTrigger(string name) { SetBool(name, true); }
		/// <summary>
		/// The bool is never reset here because no transition consumes it. In Unity, a transition
		/// that uses a trigger resets it.
		/// </summary>
		public void SetTrigger(int id) { SetBool(id, true); }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		/// <summary>
		/// layer is ignored, and a name without a dot is always hashed under "Base Layer". Unity
		/// plays the state on the given layer, and for -1 plays the first state with that name.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			string name = stateName ?? "";
			int dot = name.LastIndexOf('.');
			PlayHash(StringToHash(dot >= 0 ? name : "Base Layer." + name), StringToHash(dot >= 0 ? name.Substring(dot + 1) : name), normalizedTime);
		}
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { PlayHash(stateNameHash, stateNameHash, normalizedTime); }
		void PlayHash(int full, int shortHash, float normalizedTime)
		{
			Tick();
			if (m_FullHash != full || !float.IsNegativeInfinity(normalizedTime))
				m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			m_FullHash = full;
			m_ShortHash = shortHash;
		}
		/// <summary>
		/// transitionDuration is ignored and the change is immediate. Unity blends over that
		/// duration.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }

		// 制御用アセットのクリップはないので空
		public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) { return new AnimationInfo[0]; }


		/// <summary>
		/// layerIndex is ignored. length is always 1 second, and loop and the tag hash keep their
		/// defaults, whereas Unity reports the state actually playing on that layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Tick();
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_FullPath = m_FullHash;
			info.m_Name = m_ShortHash;
			info.m_Length = 1f;
			info.m_NormalizedTime = m_StateTime;
			return info;
		}
	}
}
