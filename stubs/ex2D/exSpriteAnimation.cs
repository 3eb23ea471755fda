// A stand-in for ex2D's sprite animation (not ex2D's code): clips of atlas frames, and the
// component that plays them, stepping the exSprite beside it to the frame due at each engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimClip : ScriptableObject
{
	[Serializable]
	public class FrameInfo
	{
		public exAtlas atlas;
		public int index;
		public float length;
	}

	public WrapMode wrapMode = WrapMode.Once;
	public List<FrameInfo> frameInfos = new List<FrameInfo>();

	public float length
	{
		get { float t = 0f; foreach (FrameInfo f in frameInfos) t += f.length; return t; }
	}
}

public class exSpriteAnimState
{
	public string name;
	public exSpriteAnimClip clip;
	public WrapMode wrapMode;
	public float length;
	public float time;

	public exSpriteAnimState(exSpriteAnimClip clip)
	{
		this.clip = clip;
		name = clip.name;
		wrapMode = clip.wrapMode;
		length = clip.length;
	}
}

public class exSpriteAnimation : MonoBehaviour
{
	public exSpriteAnimClip defaultAnimation;
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	public bool playAutomatically = false;

	Dictionary<string, exSpriteAnimState> m_states;
	exSpriteAnimState m_current;
	exSprite m_sprite;

	void Awake() { Init(); }

	void Start()
	{
		if (playAutomatically && defaultAnimation != null) Play(defaultAnimation.name);
	}

	void Init()
	{
		if (m_states != null) return;
		m_states = new Dictionary<string, exSpriteAnimState>();
		m_sprite = GetComponent<exSprite>();
		if (defaultAnimation != null && !animations.Contains(defaultAnimation)) animations.Add(defaultAnimation);
		foreach (exSpriteAnimClip clip in animations)
			if (clip != null && !m_states.ContainsKey(clip.name)) m_states[clip.name] = new exSpriteAnimState(clip);
	}

	// the state of the named clip, made when the clip joined the list after Awake
	exSpriteAnimState State(string name)
	{
		if (name == null) return null;
		if (m_states.TryGetValue(name, out exSpriteAnimState state)) return state;
		exSpriteAnimClip clip = animations.Find(c => c != null && c.name == name);
		if (clip == null && defaultAnimation != null && defaultAnimation.name == name) clip = defaultAnimation;
		return clip != null ? m_states[name] = new exSpriteAnimState(clip) : null;
	}

	public void Play(string name) { Play(name, 0f); }

	/// <summary>Plays the named clip from <paramref name="time"/> seconds into it.</summary>
	public void Play(string name, float time)
	{
		Init();
		exSpriteAnimState state = State(name);
		if (state == null) { m_current = null; return; }
		m_current = state;
		state.time = time;
		Step(0f);
	}

	public void PlayDefault()
	{
		if (defaultAnimation != null) Play(defaultAnimation.name);
	}

	public void Stop() { m_current = null; }

	/// <summary>Whether the named clip plays; an empty name asks whether any clip plays.</summary>
	public bool IsPlaying(string name)
	{
		return m_current != null && (string.IsNullOrEmpty(name) || m_current.name == name);
	}

	public exSpriteAnimState GetCurrentAnimation() { return m_current; }

	void Update()
	{
		if (m_current != null) Step(Time.deltaTime);
	}

	void Step(float dt)
	{
		exSpriteAnimState s = m_current;
		s.time += dt;
		float len = s.length;
		float t = s.time;
		if (len > 0f && t >= len)
		{
			if (s.wrapMode == WrapMode.Loop) t %= len;
			else if (s.wrapMode == WrapMode.PingPong) { t %= 2f * len; if (t > len) t = 2f * len - t; }
			else if (s.wrapMode != WrapMode.ClampForever) { Show(s.clip, len); m_current = null; return; }
			else t = len;
		}
		Show(s.clip, t);
	}

	// the frame due at time t of the clip, on the exSprite beside this
	void Show(exSpriteAnimClip clip, float t)
	{
		if (m_sprite == null) m_sprite = GetComponent<exSprite>();
		if (m_sprite == null || clip.frameInfos.Count == 0) return;
		exSpriteAnimClip.FrameInfo frame = clip.frameInfos[clip.frameInfos.Count - 1];
		float end = 0f;
		foreach (exSpriteAnimClip.FrameInfo f in clip.frameInfos)
		{
			end += f.length;
			if (t < end) { frame = f; break; }
		}
		if (m_sprite.atlas != frame.atlas || m_sprite.index != frame.index) m_sprite.SetSprite(frame.atlas, frame.index, false);
	}
}
