// A stand-in for the Unity player (not Unity itself): a player's input. Where the player hands a phone's touches to
// NGUI's UICamera, this one reads a player's steps, one a line, from standard input when it is redirected:
//   tap NAME                 the button on screen whose object name or path ends with NAME gets what UICamera sends on
//                            a touch (OnPress true, OnPress false, OnClick): its UIButton.onClick and UIButtonMessage fire
//   tap CLASS.METHOD NAME    METHOD sent to the open CLASS with its object named NAME (made under it if the prefab that
//                            held it is missing), as the prefab's UIButtonMessage would; of several open (a list's rows),
//                            the one holding NAME, else the one showing NAME (a text, a sprite or a picture of that
//                            name); CLASS#N.METHOD: the N-th open one (in the order they were made)
//   type NAME TEXT           the UIInput NAME on screen gets TEXT as its value and is submitted
//   choose NAME ITEM         the UIPopupList NAME on screen: its item ITEM chosen (as the opened list's item is tapped)
//   touch X Y                a finger put down on the field at screen pixel (X, Y) and lifted a frame later (the battle)
//   hold X Y N [NAME]        a finger put down on the field at (X, Y), held still N frames and lifted (the battle's charge);
//                            with NAME, after the N frames slid onto the object NAME on screen (a skill icon of the charge,
//                            Skill1..Skill4) and lifted there: UICamera.lastHit is NAME's collider as the finger lifts
//   drag X1 Y1 X2 Y2         a finger put down at (X1, Y1), moved to (X2, Y2) over StepDragFrames frames and lifted
//   drag NAME to TARGET      a finger put down on the object NAME on screen (NAME#N: the N-th of that name), moved onto
//                            TARGET and lifted: NAME gets what UICamera sends on a drag (OnPress true, OnDragStart, OnDrag,
//                            OnDragOut, OnPress false, OnDragEnd), TARGET the OnDrop; the finger also goes through Input
//   wait N                   N frames
// A step waits up to StepWaitFrames for its object to be on screen; a NAME that never shows is reported and skipped.
// After each step the screen is printed (the texts, buttons and pictures shown, the tutorial's fingers, the scene).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

static partial class Program
{
	const int StepWaitFrames = 600;	// 10 s: how long a step waits for its object
	const int StepSettleFrames = 60;	// 1 s after a step before the screen is printed (requests answered, tweens run)
	const int StepDragFrames = 10;	// a drag lasts 1/6 s: the touch library takes a quicker one for a swipe

	static void RunSteps(TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Log("step: " + line);
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (verb)
			{
				case "tap": Tap(rest); break;
				case "type": TypeText(rest); break;
				case "choose": Choose(rest); break;
				case "drag" when rest.Contains(" to "): DragOnto(rest); break;
				case "hold":
					if (!Hold(rest)) { Log("hold: not screen pixels and frames: " + rest); continue; }
					break;
				case "touch":
				case "drag":
					if (!Touch(verb, rest)) { Log(verb + ": not screen pixels: " + rest); continue; }
					break;
				case "wait":
					if (int.TryParse(rest, out int n)) Frames(n, null);
					else Log("wait: not a number of frames: " + rest);
					break;
				default: Log("unknown step '" + verb + "' (tap, type, choose, touch, drag, hold, wait)"); continue;
			}
			PrintScreen();
		}
	}

	// 実時間で n フレーム（until が真になったら止める）。真で止まったら true
	static bool Frames(int n, Func<bool> until)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; i < n; i++)
		{
			if (until != null && until()) return true;
			EngineLoop.RunFrame();
			int ahead = (int)((i + 1) * EngineLoop.frameTime * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0) System.Threading.Thread.Sleep(ahead);
		}
		return until != null && until();
	}

	static void Tap(string rest)
	{
		int space = rest.IndexOf(' ');
		string first = space < 0 ? rest : rest.Substring(0, space);
		int dot = first.IndexOf('.');
		string screenName = dot > 0 ? first.Substring(0, dot) : null;
		int row = 0;	// CLASS#N: the N-th open one (a list's rows, in the order they were made)
		if (screenName != null && screenName.Contains('#') && int.TryParse(screenName.Substring(screenName.IndexOf('#') + 1), out row))
			screenName = screenName.Substring(0, screenName.IndexOf('#'));
		Type screen = screenName != null ? Find(screenName) : null;
		if (screen != null && space > 0)
		{
			TapThrough(screen, first.Substring(dot + 1), rest.Substring(space + 1).Trim(), row);
			return;
		}
		GameObject target = null;
		if (!Frames(StepWaitFrames, () => (target = FindOnScreen(rest)) != null))
		{
			Log("tap: '" + rest + "' is not on screen; skipped");
			return;
		}
		if (Off(target)) return;
		Log("tap: " + PathOf(target.transform));
		UICamera.hoveredObject = target;
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		UICamera.hoveredObject = null;	// 指が離れると何も指していない（端末と同じ）
		Frames(StepSettleFrames, null);
	}

	// プレハブの UIButtonMessage の代わり: 開いている画面のクラスへ、押された名前のオブジェクトを渡す
	static void TapThrough(Type screen, string method, string name, int row = 0)
	{
		Component open = null;
		// 同じ画面がいくつも開いているとき（リストの項目、建物の吹き出し）は、row 番目（1～、作られた順）、または NAME の子を
		// 持つもの、次に NAME を見せているもの（文字、スプライト名、絵の名前）
		Func<Component> pick = () =>
		{
			Component[] all = UnityEngine.Object.FindObjectsOfType(screen).Cast<Component>().ToArray();
			return row > 0 ? all.ElementAtOrDefault(row - 1)
				: all.LastOrDefault(c => FindChild(c.transform, name) != null) ?? all.LastOrDefault(c => Shows(c.transform, name)) ?? all.LastOrDefault();
		};
		if (!Frames(StepWaitFrames, () => (open = pick()) != null))
		{
			Log("tap: no " + screen.Name + " is open; skipped");
			return;
		}
		Transform button = FindChild(open.transform, name);
		if (button == null)
		{
			button = new GameObject(name).transform;
			button.parent = open.transform;
		}
		if (Off(button.gameObject)) return;
		Log("tap: " + screen.Name + "." + method + "(" + PathOf(button) + ")");
		open.gameObject.SendMessage(method, button.gameObject);
		Frames(StepSettleFrames, null);
	}

	// 切られたボタン（UIButton.isEnabled が偽: コライダーが切られている）、切られたコライダーは端末では押せない: 押さずに次へ
	static bool Off(GameObject target)
	{
		UIButton button = target.GetComponent<UIButton>();
		Collider hit = target.GetComponent<Collider>();
		if ((button == null || button.isEnabled) && (hit == null || hit.enabled)) return false;
		Log("tap: " + PathOf(target.transform) + " is off; not pressed");
		Frames(StepSettleFrames, null);
		return true;
	}

	static bool Shows(Transform t, string name)
	{
		return t.GetComponentsInChildren<UILabel>().Any(l => l.text == name) || t.GetComponentsInChildren<UISprite>().Any(sp => sp.spriteName == name)
			|| t.GetComponentsInChildren<UITexture>().Any(tx => tx.mainTexture != null && tx.mainTexture.name.EndsWith(name, StringComparison.Ordinal));	// 絵はバンドルのパス名
	}

	static void TypeText(string rest)
	{
		int space = rest.IndexOf(' ');
		string name = space < 0 ? rest : rest.Substring(0, space);
		string text = space < 0 ? "" : rest.Substring(space + 1);
		UIInput input = null;
		if (!Frames(StepWaitFrames, () => (input = UnityEngine.Object.FindObjectsOfType<UIInput>().FirstOrDefault(i => EndsWith(i.transform, name))) != null))
		{
			Log("type: no input '" + name + "' on screen; skipped");
			return;
		}
		Log("type: " + PathOf(input.transform) + " <- \"" + text + "\"");
		input.value = text;
		input.gameObject.SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver);
		Frames(StepSettleFrames, null);
	}

	// ポップアップリストの項目を選ぶ（開いたリストの項目を押したのと同じく value が変わり onChange が走る）
	static void Choose(string rest)
	{
		int space = rest.IndexOf(' ');
		string name = space < 0 ? rest : rest.Substring(0, space);
		string item = space < 0 ? "" : rest.Substring(space + 1);
		UIPopupList list = null;
		if (!Frames(StepWaitFrames, () => (list = UnityEngine.Object.FindObjectsOfType<UIPopupList>().FirstOrDefault(p => EndsWith(p.transform, name))) != null))
		{
			Log("choose: no list '" + name + "' on screen; skipped");
			return;
		}
		if (!list.items.Contains(item))
		{
			Log("choose: '" + item + "' is not an item of " + PathOf(list.transform) + " (" + string.Join(", ", list.items) + "); skipped");
			return;
		}
		Log("choose: " + PathOf(list.transform) + " <- \"" + item + "\"");
		list.value = item;
		Frames(StepSettleFrames, null);
	}

	// 端末の指の代わり: エンジンの Input へ指を置き、動かし、離す（1フレームずつ）
	internal static bool Touch(string verb, string rest)
	{
		float[] p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => float.TryParse(w, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
		if (p.Length != (verb == "touch" ? 2 : 4) || p.Any(float.IsNaN)) return false;
		Vector2 from = new Vector2(p[0], p[1]), to = verb == "touch" ? from : new Vector2(p[2], p[3]);
		Input.SetTouch(0, from, TouchPhase.Began);
		Frames(1, null);
		for (int i = 1; verb == "drag" && i <= StepDragFrames; i++)
		{
			Input.SetTouch(0, Vector2.Lerp(from, to, (float)i / StepDragFrames), TouchPhase.Moved);
			Frames(1, null);
		}
		Input.SetTouch(0, to, TouchPhase.Ended);
		Frames(StepSettleFrames, null);
		return true;
	}

	// 長押し: 指を置いたまま n フレーム（溜め）、離す。NAME があれば、そのあと指を NAME（溜めで出るスキルのアイコン）へ滑らせて
	// そこで離す: 離すとき UICamera のレイが当たるのは NAME のコライダー（UICamera.lastHit）。フィールドに置いた指には何も当たらない
	internal static bool Hold(string rest)
	{
		string[] w = rest.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length < 3 || !float.TryParse(w[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float x)
			|| !float.TryParse(w[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float y)
			|| !int.TryParse(w[2], out int n)) return false;
		Vector2 at = new Vector2(x, y), to = at;
		UICamera.lastHit = new RaycastHit();
		Input.SetTouch(0, at, TouchPhase.Began);
		Frames(n, null);
		GameObject icon = w.Length > 3 ? FindOnScreen(w[3]) : null;
		if (w.Length > 3 && icon == null) Log("hold: '" + w[3] + "' is not on screen; lifted where it is");
		Collider hit = icon != null ? icon.GetComponent<Collider>() : null;
		if (icon != null)
		{
			Camera eye = icon.GetComponentInParent<Camera>();
			if (eye != null) to = eye.WorldToScreenPoint(icon.transform.position);
			for (int i = 1; i <= StepDragFrames; i++)
			{
				Input.SetTouch(0, Vector2.Lerp(at, to, (float)i / StepDragFrames), TouchPhase.Moved);
				Frames(1, null);
			}
			Ray ray = eye != null ? eye.ScreenPointToRay(to) : new Ray(icon.transform.position - Vector3.forward, Vector3.forward);
			if (hit != null && hit.Raycast(ray, out RaycastHit found, Mathf.Infinity)) UICamera.lastHit = found;
			Log("hold: lifted over " + PathOf(icon.transform) + (UICamera.lastHit.collider != null ? "" : " (no collider hit)"));
		}
		Input.SetTouch(0, to, TouchPhase.Ended);
		Frames(1, null);
		UICamera.lastHit = new RaycastHit();
		Frames(StepSettleFrames, null);
		return true;
	}

	// UICamera が画面の物のドラッグで送るもの。指はエンジンの Input にも置く（タッチのライブラリが位置を見る）
	static void DragOnto(string rest)
	{
		string[] ends = rest.Split(" to ", 2);
		GameObject from = null, to = null;
		if (!Frames(StepWaitFrames, () => (from = FindOnScreen(ends[0])) != null && (to = FindOnScreen(ends[1])) != null))
		{
			Log("drag: '" + rest + "' is not on screen; skipped");
			return;
		}
		Camera eye = from.GetComponentInParent<Camera>();
		Vector2 a = eye.WorldToScreenPoint(from.transform.position), b = eye.WorldToScreenPoint(to.transform.position);
		Log("drag: " + PathOf(from.transform) + " -> " + PathOf(to.transform));
		UICamera.lastTouchPosition = a;
		UICamera.hoveredObject = from;
		Input.SetTouch(0, a, TouchPhase.Began);
		from.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		from.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
		Frames(1, null);
		for (int i = 1; i <= StepDragFrames; i++)
		{
			Input.SetTouch(0, Vector2.Lerp(a, b, (float)i / StepDragFrames), TouchPhase.Moved);
			from.SendMessage("OnDrag", (b - a) / StepDragFrames, SendMessageOptions.DontRequireReceiver);
			if (i == StepDragFrames / 2) from.SendMessage("OnDragOut", to, SendMessageOptions.DontRequireReceiver);	// 指が物の外へ出たところ（半ば）: それまでの動きはジェスチャーに届いている
			Frames(1, null);
		}
		Input.SetTouch(0, b, TouchPhase.Ended);
		Frames(1, null);
		UICamera.lastTouchPosition = b;
		UICamera.hoveredObject = to;
		to.SendMessage("OnDrop", from, SendMessageOptions.DontRequireReceiver);
		from.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		from.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
		UICamera.hoveredObject = null;
		Frames(StepSettleFrames, null);
	}

	static bool EndsWith(Transform t, string name) { return t.name == name || PathOf(t).EndsWith("/" + name, StringComparison.Ordinal); }

	// 画面に出ている、名前（パスの末尾）の合うオブジェクト。ボタンを先に、次にコライダーのあるもの
	static GameObject FindOnScreen(string name)
	{
		int hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int nth))	// NAME#N: その名前の N 番目（作られた順）
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => EndsWith(t, name.Substring(0, hash))).Select(t => t.gameObject).ElementAtOrDefault(nth - 1);
		List<GameObject> found = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => EndsWith(t, name)).Select(t => t.gameObject).ToList();
		return found.FirstOrDefault(g => g.GetComponent<UIButton>() is UIButton b && b.isEnabled)
			?? found.FirstOrDefault(g => g.GetComponent<Collider>() != null)
			?? found.FirstOrDefault();
	}

	static Transform FindChild(Transform t, string name)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (EndsWith(c, name)) return c;
			if (FindChild(c, name) is Transform deeper) return deeper;
		}
		return null;
	}

	// 画面に出ている文字とボタン、シーン
	static void PrintScreen()
	{
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (label.isActiveAndEnabled && !string.IsNullOrEmpty(label.text))
				Log("shown: " + PathOf(label.transform) + ": \"" + label.text.Replace("\n", "\\n") + "\"");
		foreach (UIButton button in UnityEngine.Object.FindObjectsOfType<UIButton>())
			if (button.isActiveAndEnabled) Log("shown: button " + PathOf(button.transform));
		foreach (UITexture picture in UnityEngine.Object.FindObjectsOfType<UITexture>())	// 読み込んだ絵（名前はバンドルのパス）
			if (picture.isActiveAndEnabled && picture.mainTexture != null) Log("shown: picture " + PathOf(picture.transform) + ": \"" + picture.mainTexture.name + "\"");
		foreach (UI_Finger finger in UnityEngine.Object.FindObjectsOfType<UI_Finger>())	// チュートリアルの指（指す物、無ければ付いた所）
			if (finger.isActiveAndEnabled) Log("shown: finger at " + PathOf(finger.m_ConstTarget != null && finger.m_ConstTarget.transform.parent != finger.transform
				? finger.m_ConstTarget.transform : finger.transform.parent ?? finger.transform)
				+ ScreenAt(finger));
		Log("scene '" + Application.loadedLevelName + "' at " + Time.time.ToString("F1") + " s");
	}

	// 場の物（街の建物）を指す指: その物の画面の位置、場の指が触るカメラ（CameraManager.root3D）から（touch X Y で触る所）
	static string ScreenAt(UI_Finger finger)
	{
		Camera field = CameraManager.IsValid() ? CameraManager.I.root3D : null;
		if (finger.m_ConstTarget == null || finger.m_ConstTarget.transform.parent == finger.transform || finger.m_ConstTargetCamera == null || field == null) return "";
		Vector3 at = field.WorldToScreenPoint(finger.m_ConstTarget.transform.position);
		return " (touch " + Mathf.RoundToInt(at.x) + " " + Mathf.RoundToInt(at.y) + ")";
	}
}
