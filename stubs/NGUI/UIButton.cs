// A stand-in for the NGUI UI library (not NGUI itself): the button components. They react to the messages the UI
// camera sends to the object under the touch (OnHover, OnPress, OnClick): colours, scale, onClick delegates and
// messages to a target.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	protected internal enum State { Normal, Hover, Pressed, Disabled }

	/// <summary>The object whose widget takes the colours (this one when left empty).</summary>
	[SerializeField] internal GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	[SerializeField] internal float duration = 0.2f;

	[System.NonSerialized] protected Color mDefaultColor;
	[System.NonSerialized] protected bool mInitDone;
	[System.NonSerialized] protected State mState = State.Normal;
	[System.NonSerialized] UIWidget mWidget;

	/// <summary>The colour shown when nothing touches the button.</summary>
	public Color defaultColor
	{
		get { if (!mInitDone) OnInit(); return mDefaultColor; }
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;
			if (mState == State.Normal) SetColor(value, true);
		}
	}

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		mDefaultColor = mWidget != null ? mWidget.color : Color.white;
	}

	protected virtual void Awake() { if (!mInitDone) OnInit(); }

	protected void SetColor(Color c, bool instant)
	{
		if (!mInitDone) OnInit();
		if (mWidget == null) return;
		if (instant || duration <= 0f || !Application.isPlaying) { mWidget.color = c; return; }
		TweenColor tc = UITweener.Begin<TweenColor>(tweenTarget, duration);
		tc.from = mWidget.color;
		tc.to = c;
	}

	protected void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		mState = state;
		switch (state)
		{
			case State.Hover: SetColor(hover, instant); break;
			case State.Pressed: SetColor(pressed, instant); break;
			case State.Disabled: SetColor(disabledColor, instant); break;
			default: SetColor(mDefaultColor, instant); break;
		}
	}

	/// <summary>Shows the current state's colour again (e.g. after defaultColor changed); without force only when it differs from the shown one.</summary>
	public void UpdateColor(bool instant, bool force)
	{
		if (!mInitDone) OnInit();
		Color c = mState == State.Hover ? hover : mState == State.Pressed ? pressed : mState == State.Disabled ? disabledColor : mDefaultColor;
		if (force || mWidget == null || mWidget.color != c) SetColor(c, instant);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick delegates are running.</summary>
	internal static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	Collider ownCollider { get { return GetComponent<Collider>(); } }

	/// <summary>Whether it takes touches (its collider is on); setting it recolours the button.</summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = ownCollider;
			return c == null || c.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider c = ownCollider;
			if (c != null) c.enabled = value;
			else enabled = value;
			UpdateColor(value, false);
		}
	}

	/// <summary>Shows the normal colour when enabled, the disabled one when not.</summary>
	public new void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		SetState(shouldBeEnabled ? State.Normal : State.Disabled, immediate);
	}

	void OnEnable() { if (mInitDone) UpdateColor(isEnabled, true); }

	protected virtual void OnClick()
	{
		if (!isEnabled) return;
		UIButton before = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = before; }
	}
}

public class UIImageButton : MonoBehaviour
{
	/// <summary>Which device's button icon to show.</summary>
	public enum DeviceIcon { }
}

public class UIButtonMessage : MonoBehaviour
{
	internal enum Trigger { OnClick, OnPress, OnRelease }

	/// <summary>Receives the message (this object when left empty).</summary>
	public GameObject target;
	public string functionName;
	[SerializeField] internal Trigger trigger = Trigger.OnClick;
	[SerializeField] internal bool includeChildren;

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject to = target != null ? target : gameObject;
		if (includeChildren) SendAll(to.transform);
		else to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}

	void SendAll(Transform t)
	{
		t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		for (int i = 0; i < t.childCount; ++i) SendAll(t.GetChild(i));
	}
}

public class UIButtonScale : MonoBehaviour
{
	[SerializeField] internal Transform tweenTarget;
	[SerializeField] internal Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	[SerializeField] internal Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	[SerializeField] internal float duration = 0.2f;

	Vector3 mScale;
	bool mStarted;

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	void OnDisable()
	{
		if (!mStarted || tweenTarget == null) return;
		TweenScale tc = tweenTarget.GetComponent<TweenScale>();
		if (tc != null) { tc.value = mScale; tc.enabled = false; }
		else tweenTarget.localScale = mScale;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Start();
		TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : mScale);
	}

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		Start();
		TweenScale.Begin(tweenTarget.gameObject, duration, isOver ? Vector3.Scale(mScale, hover) : mScale);
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();

	/// <summary>The toggle whose onChange delegates are running.</summary>
	internal static UIToggle current;

	/// <summary>Toggles sharing a group number (above 0) act as radio buttons.</summary>
	[SerializeField] internal int group;
	/// <summary>Shown (alpha 1) when checked, hidden when not.</summary>
	[SerializeField] internal UIWidget activeSprite;
	[SerializeField] internal bool startsActive;
	[SerializeField] internal bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[System.NonSerialized] bool mIsActive = true;
	[System.NonSerialized] bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone || !mStarted) Set(value);
		}
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	void Set(bool state)
	{
		if (!mStarted) { startsActive = state; return; }
		if (mIsActive == state) return;
		if (group != 0 && state)
		{
			foreach (UIToggle t in list.ToArray())
				if (t != this && t.group == group && t.mStarted && t.mIsActive) t.Set(false);
		}
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		UIToggle before = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = before; }
	}
}

public class UIKeyBinding : MonoBehaviour
{
	/// <summary>The key that presses and clicks this object.</summary>
	[SerializeField] internal KeyCode keyCode = KeyCode.None;

	void Update()
	{
		if (keyCode == default(KeyCode)) return;
		if (!Input.GetKeyDown(keyCode)) return;
		SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
