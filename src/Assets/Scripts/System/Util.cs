/*
 * Static helpers shared across the game: null-safe delegate calls and delayed calls run as
 * coroutines on an owner, null-tolerant collection checks, float rounding, digit and numeral
 * formatting, XZ-plane vector math, URL, date and colour parsing, hierarchy search and layer
 * changes, NGUI panel and render-queue setup, network and platform queries, and table lookups that
 * return null for missing ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 汎用処理
/// </summary>
public static partial class Util
{
	/// <summary>テレポート中のレイヤー</summary>
	public static readonly int LAYER_TELEPO = LayerMask.NameToLayer("Telepo");

	#region デリゲート

	public static void SafeInvoke(Action action)
	{
		if (action != null) action();
	}

	public static void SafeInvoke<T>(Action<T> action, T arg)
	{
		if (action != null) action(arg);
	}

	public static void SafeInvoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if (action != null) action(arg1, arg2);
	}

	public static void SafeInvoke<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
	{
		if (action != null) action(arg1, arg2, arg3);
	}

	/// <summary>指定秒数後に実行</summary>
	public static void InvokeAfterSeconds(MonoBehaviour owner, float seconds, Action action)
	{
		// The delay coroutine runs on owner, so deactivating or destroying owner stops it and the
		// action never runs.
		owner.StartCoroutine(InvokeAfterSecondsImpl(seconds, action));
	}

	private static IEnumerator InvokeAfterSecondsImpl(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		SafeInvoke(action);
	}

	/// <summary>コルーチンの終了後に実行（nullなら次のフレーム）</summary>
	public static void InvokeAfterCoroutine(MonoBehaviour owner, Coroutine coroutine, Action action)
	{
		owner.StartCoroutine(InvokeAfterCoroutineImpl(coroutine, action));
	}

	private static IEnumerator InvokeAfterCoroutineImpl(Coroutine coroutine, Action action)
	{
		// Yielding a null Coroutine only waits one frame, which is where the next-frame behaviour
		// comes from.
		yield return coroutine;
		SafeInvoke(action);
	}

	#endregion

	#region コレクション

	/// <summary>要素数（nullは0）</summary>
	public static int Size(ICollection collection)
	{
		return collection == null ? 0 : collection.Count;
	}

	/// <summary>空か（nullも空）</summary>
	public static bool Empty(ICollection collection)
	{
		return Size(collection) == 0;
	}

	/// <summary>インデックスが範囲内か</summary>
	public static bool Within(ICollection collection, int index)
	{
		// Negative indexes and a null collection are always out of range.
		return 0 <= index && index < Size(collection);
	}

	/// <summary>含まれていなければ追加</summary>
	public static bool TryAdd<T>(List<T> list, T item)
	{
		// Contains is a linear scan using the element's Equals, so each add costs O(n).
		if (list.Contains(item)) return false;
		list.Add(item);
		return true;
	}

	/// <summary>並びをランダムに入れ替える</summary>
	public static void Shuffle<T>(IList<T> list)
	{
		// Fisher–Yates from the end: Random.Range with ints excludes its max, so i + 1 lets
		// element i stay in place.
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	public static int[] XorIntListToIntArray(List<XorInt> list)
	{
		int[] ret = new int[Size(list)];
		// Each XorInt converts to int implicitly; a null list gives an empty array.
		for (int i = 0; i < ret.Length; i++) ret[i] = list[i];
		return ret;
	}

	public static List<XorInt> IntArrayToXorIntList(int[] array)
	{
		List<XorInt> ret = new List<XorInt>(Size(array));
		if (array != null)
		{
			foreach (int v in array) ret.Add(v);
		}
		return ret;
	}

	#endregion

	#region 数値

	/// <summary>floatをintに（計算誤差で1つ下にならないよう僅かに寄せて切り捨て）</summary>
	public static int Ftoi(float f)
	{
		// Nudges away from zero before the cast truncates toward zero: 2.9999998f becomes
		// 3.0000998 and gives 3, while -2.9999998f gives -3.
		return (int)(f + (f >= 0f ? 0.0001f : -0.0001f));
	}

	/// <summary>doubleをintに（計算誤差で1つ下にならないよう僅かに寄せて切り捨て）</summary>
	public static int DtoI(double d)
	{
		return (int)(d + (d >= 0.0 ? 0.0000001 : -0.0000001));
	}

	/// <summary>桁数</summary>
	public static int Digit(int value)
	{
		// Sign is ignored and 0 counts as one digit.
		return Math.Abs(value).ToString().Length;
	}

	/// <summary>下からdigit桁目（1始まり）の数字</summary>
	public static int DigitValue(int value, int digit)
	{
		for (int i = 1; i < digit; i++) value /= 10;
		// E.g. DigitValue(4321, 3): two divisions give 43, and 43 % 10 is 3; Abs makes negative
		// inputs give positive digits.
		return Math.Abs(value % 10);
	}

	/// <summary>漢数字</summary>
	public static string GetChineseNumeral(int value)
	{
		const string nums = "〇一二三四五六七八九";
		if (value == 0) return "〇";
		string ret = string.Empty;
		string[] units = { "", "十", "百", "千" };
		for (int i = 3; i >= 0; i--)
		{
			int d = DigitValue(value, i + 1);
			if (d == 0) continue;
			// Only the lowest four digits are read, and a 1 before 十, 百 or 千 is left out: 1012
			// gives 千十二.
			ret += (d == 1 && i > 0 ? string.Empty : nums[d].ToString()) + units[i];
		}
		return ret;
	}

	/// <summary>バイト数をMB数に</summary>
	public static float ByteSizeToMBSize(int size)
	{
		return size / (1024f * 1024f);
	}

	/// <summary>t(0～1)での減速補間</summary>
	public static float EaseOutQuad(float start, float end, float t)
	{
		// Quadratic ease-out: with start 0, end 1 and t 0.5 the result is 0.75.
		return -(end - start) * t * (t - 2f) + start;
	}

	#endregion

	#region ベクトル

	/// <summary>高さを無視した距離の2乗</summary>
	public static float SqrMagnitudeIgnoreHeight(Vector3 a, Vector3 b)
	{
		float x = a.x - b.x;
		float z = a.z - b.z;
		return x * x + z * z;
	}

	/// <summary>高さを0にしたベクトル</summary>
	public static Vector3 XZ(Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	/// <summary>XZ平面での外積（右回りなら正）</summary>
	public static float Cross(Vector3 lhs, Vector3 rhs)
	{
		// Positive when rhs is clockwise from lhs seen from above: lhs (0,0,1) and rhs (1,0,0)
		// give 1·1 − 0·0 = 1.
		return lhs.z * rhs.x - lhs.x * rhs.z;
	}

	/// <summary>向きへの回転（ゼロベクトルなら回転なし）</summary>
	public static Quaternion LookRotation(Vector3 forward)
	{
		// Vectors shorter than 0.001 return identity instead of reaching Quaternion.LookRotation.
		if (forward.sqrMagnitude < 0.000001f) return Quaternion.identity;
		return Quaternion.LookRotation(forward);
	}

	/// <summary>fromからtoを向く回転</summary>
	public static Quaternion LookRotation(Vector3 from, Vector3 to, bool ignoreHeight = false)
	{
		Vector3 dir = to - from;
		return LookRotation(ignoreHeight ? XZ(dir) : dir);
	}

	#endregion

	#region 文字列・日付

	/// <summary>URLにGETパラメータを追加</summary>
	public static string AddGetParam(string url, string key, string value)
	{
		// The base URL is used as is; only key and value are percent-encoded, and a null value
		// becomes empty.
		return url + (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? string.Empty);
	}

	/// <summary>"(Clone)"を除いた名前</summary>
	public static string GetWithoutClone(string name)
	{
		return name.Replace("(Clone)", string.Empty);
	}

	/// <summary>ATOM形式(2000-01-01T00:00:00+09:00)の日時（サーバー時刻と同じくその地域の時刻）</summary>
	public static DateTime DateAtomToDateTime(string date)
	{
		// The parsed offset is dropped: the DateTime keeps the clock time as written, with Kind
		// Unspecified, not converted to device time.
		return DateTimeOffset.Parse(date, CultureInfo.InvariantCulture).DateTime;
	}

	/// <summary>"#RRGGBB"などのカラーコードを色に</summary>
	public static bool TryStringToColor(string code, out Color color)
	{
		color = Color.white;
		if (string.IsNullOrEmpty(code)) return false;
		string hex = code.TrimStart('#');
		uint v;
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
		// Six digits get an opaque alpha byte appended, so #FF8000 reads as 0xFF8000FF: red 1,
		// green 128/255, blue 0, alpha 1. Eight digits are read as RRGGBBAA; any failure leaves
		// white and returns false.
		if (hex.Length == 6) v = (v << 8) | 0xff;
		color = new Color((v >> 24 & 0xff) / 255f, (v >> 16 & 0xff) / 255f, (v >> 8 & 0xff) / 255f, (v & 0xff) / 255f);
		return true;
	}

	#endregion

	#region オブジェクト

	public static bool IsValid(IStateContext context)
	{
		return context != null && context.CurrentState != null;
	}

	/// <summary>破棄（nullなら何もしない）</summary>
	public static void SafeDestroy(UnityEngine.Object obj)
	{
		if (obj != null) UnityEngine.Object.Destroy(obj);
	}

	/// <summary>同じ親の下に複製</summary>
	public static GameObject Clone(GameObject obj)
	{
		GameObject ret = (GameObject)UnityEngine.Object.Instantiate(obj);
		// The copy is re-parented and then given the source's local position, rotation and scale,
		// so it lands exactly where the source sits.
		ret.transform.parent = obj.transform.parent;
		ret.transform.localPosition = obj.transform.localPosition;
		ret.transform.localRotation = obj.transform.localRotation;
		ret.transform.localScale = obj.transform.localScale;
		// Copying the name keeps the (Clone) suffix off the duplicate.
		ret.name = obj.name;
		return ret;
	}

	/// <summary>子孫から名前で探す</summary>
	public static Transform SearchTransform(Transform root, string name)
	{
		// Depth-first with root checked first; the first match in child order is returned, or
		// null.
		if (root.name == name) return root;
		foreach (Transform child in root)
		{
			Transform ret = SearchTransform(child, name);
			if (ret != null) return ret;
		}
		return null;
	}

	public static void SetLayerInChildren(Transform root, string layerName)
	{
		SetLayerInChildren(root, LayerMask.NameToLayer(layerName));
	}

	public static void SetLayerInChildren(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach (Transform child in root)
		{
			SetLayerInChildren(child, layer);
		}
	}

	/// <summary>iTweenを止めて外す</summary>
	public static void RemoveiTween(GameObject obj, bool includeChildren = true)
	{
		iTween[] tweens = includeChildren ? obj.GetComponentsInChildren<iTween>(true) : obj.GetComponents<iTween>();
		foreach (iTween tween in tweens)
		{
			UnityEngine.Object.Destroy(tween);
		}
	}

	public static void GCCollect()
	{
		// UnloadUnusedAssets is started but not awaited here; GCCollectAsync yields on it before
		// collecting.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public static IEnumerator GCCollectAsync()
	{
		yield return Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	#endregion

	#region UI

	/// <summary>スクロールを初期位置に戻す</summary>
	public static void ClearPanelScroll(UIPanel panel, Vector3 position = default(Vector3))
	{
		if (panel == null) return;
		SpringPanel spring = panel.GetComponent<SpringPanel>();
		// The SpringPanel is disabled so it does not pull the panel back after the position is
		// reset.
		if (spring != null) spring.enabled = false;
		panel.clipOffset = Vector2.zero;
		panel.transform.localPosition = position;
	}

	/// <summary>ウィジェットより手前に描画されるレンダーキュー</summary>
	public static int GetFrontRendererQueue(UIWidget widget)
	{
		if (widget.drawCall != null) return widget.drawCall.renderQueue + 1;
		// Without a draw call the panel's starting queue is used, or 3000 with no panel, plus one.
		return (widget.panel != null ? widget.panel.startingRenderQueue : 3000) + 1;
	}

	/// <summary>エフェクトのレンダーキューを設定</summary>
	public static void SetEffectRendererQueue(Transform root, int queue)
	{
		foreach (Renderer renderer in root.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.materials)
			{
				material.renderQueue = queue;
			}
		}
	}

	/// <summary>ボタンの各状態の色をまとめて設定</summary>
	public static void SetupColor(UIButton button, Color color)
	{
		button.defaultColor = color;
		button.hover = color;
		button.pressed = color;
		// Refreshes the shown colour from the button's current enabled state.
		button.UpdateColor(button.isEnabled, true);
	}

	#endregion

	#region 端末

	public static bool IsNetworkReachable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static bool IsWifiNetwork()
	{
		return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	/// <summary>iOSのバージョン（iOS以外は-1）</summary>
	public static float GetiOSVersion()
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer) return -1f;
		// Prefixes are stripped and only the first two dot-separated parts are kept, so a
		// major.minor.patch string reads as major.minor; unparsable text gives -1.
		string[] parts = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty).Replace("iOS ", string.Empty).Split('.');
		float ver;
		if (!float.TryParse(parts.Length > 1 ? parts[0] + "." + parts[1] : parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out ver)) return -1f;
		return ver;
	}

	#endregion

	#region テーブル

	public static ActionSkillTable.Data GetActionSkillTableData(int skillId)
	{
		ActionSkillTable.Data data;
		// TryGetValue leaves data at its default when the id is absent, so a missing id returns
		// null for a class type.
		ActionSkillTable.Datas.TryGetValue(skillId, out data);
		return data;
	}

	public static StyleTable.Data GetStyleTableData(int styleId)
	{
		StyleTable.Data data;
		StyleTable.Datas.TryGetValue(styleId, out data);
		return data;
	}

	#endregion
}
