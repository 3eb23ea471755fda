/*
 * Holds static helpers shared by UI screens. They cover font colours and SP label colouring, and
 * converting pixel positions into units based on the UI root height. They also split times and
 * numbers into display text, run iTween scale and slide animations, and create prefabs from
 * "UI/Prefabs". Text units come from MessageManager, and the screen conversion reads UIManager's
 * UIRoot when it exists. The class keeps no mutable state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// ユーティリティー(UI制御)
/// </summary>
public class UI_Util
{
	/// <summary>
	/// ウエポン売る時の警告を出すレアリティ
	/// </summary>
	public const int WEAPON_SELL_RARITY_SELL_WARN = 3;

	/// <summary>標準のフォント色</summary>
	public static readonly Color FontDefault = new Color(0.470588235f, 0.321568627f, 0.227450980f);
	/// <summary>標準のフォント色(赤)</summary>
	public static readonly Color FontRed = new Color(1f, 0.18039216f, 0f);
	/// <summary>標準のフォント色(青)</summary>
	public static readonly Color FontBlue = new Color(0f, 0.18039216f, 1f);
	/// <summary>特別な感じのフォント色(水色)</summary>
	public static readonly Color FontCyan = new Color(0.15686275f, 0.627451f, 1f);

	/// <summary>スキル画面のSPの値の色</summary>
	public static Color SkillSPColor
	{
		get
		{
			return FontDefault;
		}
	}

	/// <summary>スキル画面のSPの値が上がってる色</summary>
	public static Color SkillSPUpColor
	{
		get
		{
			return FontRed;
		}
	}

	/// <summary>スキル画面のSPの値が下がってる色</summary>
	public static Color SkillSPDownColor
	{
		get
		{
			return FontBlue;
		}
	}

	/// <summary>
	/// ラベルのスキルのSPの値の差分の色を設定する
	/// </summary>
	public static void SetLabelSPValue(UILabel label, int needSp, int baseSp)
	{
		label.text = needSp.ToString();
		// Compares against the base value: need 12 with base 10 shows red, 8 shows blue, and 10
		// shows the default colour.
		if(needSp > baseSp)
		{
			label.color = SkillSPUpColor;
		}
		else if(needSp < baseSp)
		{
			label.color = SkillSPDownColor;
		}
		else
		{
			label.color = SkillSPColor;
		}
	}

	/// <summary>
	/// 1pxあたりがどれくらいの大きさ(何SystemUnit?)か取得する
	/// 実機上で 1pxになる最低の SystemUnit を取得する。
	/// モバイルデバイスで高解像度化する際に必要。
	/// </summary>
	/// <returns></returns>
	public static Vector2 GetScreenSize()
	{
		// Without a UIManager or UIRoot, the raw pixel size is returned, so the conversion below
		// becomes a 1:1 pass-through.
		if (Singleton<UIManager>.IsValid() == false)
		{
			return new Vector2(Screen.width, Screen.height);
		}
		if (Singleton<UIManager>.I.UIRoot == null)
		{
			return new Vector2(Screen.width, Screen.height);
		}
		var uiRoot = Singleton<UIManager>.I.UIRoot;
		// Height is fixed at manualHeight and width follows the aspect ratio: 1920x1080 with
		// manualHeight 640 gives ratio 1.777…, width round(1137.8) = 1138, height 640.
		var ratio = (float)Screen.width / (float)Screen.height;
		var w = Mathf.RoundToInt(uiRoot.manualHeight * ratio);
		var h = uiRoot.manualHeight;
		return new Vector2(w, h);
	}

	/// <summary>
	/// 指定表示上のposを 1px = 1unit にない変換します。
	/// </summary>
	/// <returns></returns>
	public static Vector2 ConvertScreenPosScale(Vector2 screenPosition)
	{
		// 変換用の縦横の値を取得
		var convCoeff = GetScreenSize();
		// Each axis scales in proportion to the screen: with the sizes above, pixel x 960 becomes
		// 1138 * 0.5 = 569.
		var w =convCoeff.x * (screenPosition.x / Screen.width);
		var h = convCoeff.y * (screenPosition.y / Screen.height);
		return new Vector2(w, h);
	}

	/// <summary>
	/// スプライトのの画像を指定された名前に切り替える
	/// </summary>
	public static void ChangeExSprite(exSprite sprite, string spriteName)
	{
		exAtlas atlas = sprite.atlas;
		// The name is looked up in the sprite's current atlas, so the named sprite must be in that
		// atlas.
		int index = atlas.GetIndexByName(spriteName);
		sprite.SetSprite(atlas, index);
	}

	/// <summary>
	/// 時間を分、秒、1/100秒に変換する
	/// </summary>
	/// <param name="time">変換するタイム</param>
	/// <param name="min">変換後の「分」</param>
	/// <param name="sec">変換後の「秒」</param>
	/// <param name="csec">変換後の「1.100秒」</param>
	public static void BreakDownTime(float time, out int min, out int sec, out int csec)
	{
		// Truncates to whole seconds: 125.6 gives 2 min and 5 sec. Minutes are clamped to 99, so
		// times of 100 minutes or more still show 99, and negative parts clamp to 0. The
		// hundredths come from time * 100 modulo 100.
		int iTime = (int)time;
		min = Mathf.Clamp(iTime / 60, 0, 99);
		sec = Mathf.Clamp(iTime % 60, 0, 99);
		csec = Mathf.Clamp(Util.Ftoi(time * 100f) % 100, 0, 99); // 不正な値対策
	}

	/// <summary>
	/// 伸縮しながらスプライトアニメーションを繰り返す演出
	/// </summary>
	public static void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
	{
		if (obj == null || spriteAnimation == null)
		{
			return;
		}
		// Stopping tweens named "NewAnimation" first keeps repeated calls from stacking loops on
		// one object.
		iTween.StopByName(obj, "NewAnimation");
		Vector3 startScale = new Vector3(1.25f, 0.5f, 1f);
		System.Action onScaled = () =>
		{
			spriteAnimation.Reset();
			System.Action onWaited = () =>
			{
				NewAnimation(obj, spriteAnimation);
			};
			iTween.ScaleTo(obj, iTween.Hash(
				"name", "NewAnimation",
				"scale", startScale,
				"islocal", true,
				"time", 0.01f,
				"delay", 2f,
				"oncomplete", onWaited
			));
		};
		// The object starts squashed at (1.25, 0.5) and springs elastically to full size over 0.75
		// s. It then restarts the sprite animation, waits 2 s, snaps back to the squashed scale
		// and calls itself again, so it loops for as long as the tweens complete.
		obj.transform.localScale = startScale;
		iTween.ScaleTo(obj, iTween.Hash(
			"name", "NewAnimation",
			"scale", Vector3.one,
			"islocal", true,
			"time", 0.75f,
			"easetype", iTween.EaseType.easeOutElastic,
			"oncomplete", onScaled
		));
	}

	/// <summary>
	/// リストアニメーション
	/// </summary>
	public static void ListAnimtion( 
		List<GameObject> list,
		float leftDistance,
		float time, 
		float delay,
		float perDelay,
		System.Action onComplete)
	{
		// Each item slides left by leftDistance from its current local x, starting at delay +
		// perDelay * index: with delay 0.1 and perDelay 0.05, item 2 starts at 0.2 s. Only the
		// last item's completion calls onComplete, so an empty list never calls it.
		Vector3 distanceVec = Vector3.left * leftDistance;
		System.Action onCompleteInternal = () =>
		{

		};
		System.Action cb = () =>
		{
			Util.SafeInvoke(onComplete);
		};
		foreach(var val in list.Select((v, i) => new { v, i }))
		{
			// 左に
			float targetPosX = val.v.transform.localPosition.x + distanceVec.x;
			iTween.MoveTo(val.v, iTween.Hash(
				"x", targetPosX,
				"islocal", true,
				"time", time,
				"delay", delay + perDelay * val.i,
				"easetype", iTween.EaseType.easeInQuad,
				"oncomplete", (val.i >= list.Count - 1) ? cb : onCompleteInternal
			));
		}
	}

	/// <summary>
	/// リストアニメーション
	/// </summary>
	public static void ListAnimtion(
		List<GameObject> list,
		float leftDistance,
		float time,
		float timescale,
		float perDelay,
		int itemTweenCount,
		System.Action onComplete)
	{
		// The callback is tied to item min(count, itemTweenCount) - 1: 10 items with
		// itemTweenCount 4 use item 3, and 2 items use item 1. Every item still moves, and the
		// time and delays are multiplied by timescale.
		int lastIndex = list.Count >= itemTweenCount ? itemTweenCount - 1 : list.Count - 1;
		Vector3 distanceVec = Vector3.left * leftDistance;
		System.Action onCompleteInternal = () =>
		{

		};
		System.Action cb = () =>
		{
			Util.SafeInvoke(onComplete);
		};
		foreach (var val in list.Select((v, i) => new { v, i }))
		{
			// 左に
			float targetPosX = val.v.transform.localPosition.x + distanceVec.x;
			iTween.MoveTo(val.v, iTween.Hash(
				"x", targetPosX,
				"islocal", true,
				"time", time * timescale,
				"delay", perDelay * val.i * timescale,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete", (val.i == lastIndex) ? cb : onCompleteInternal
			));
		}
	}
	/// <summary>
	/// UIプレハブ生成（Type名と同じPrefab名だった場合用）
	/// </summary>
	/// <param name='parent'>Parent.</param>
	public static T CreateUI<T>(Transform parent) where T : Component
	{
		// Used when the prefab has the same name as the component type.
		return CreateUI<T>(parent, typeof(T).Name);
	}

	public static T CreateUI<T>(Transform parent, string name) where T : Component
	{
		T ret = null;
		string path = "UI/Prefabs/" + name;
		// Returns null if the prefab is missing or is not a GameObject. If the prefab lacks T, T
		// is added to the instance, so a loaded prefab always yields a component.
		UnityEngine.Object prefab = Resources.Load(path);
		if (prefab)
		{
			GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			if (go)
			{
				go.transform.SetParentAndReset(parent);
				ret = go.GetComponent<T>();
				if (!ret)
				{
					ret = go.AddComponent<T>();
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// TimeSpanから×時間、×日、といった値を返却する
	/// スタミナ回復までの時間等に使用想定
	/// </summary>
	/// <param name="resttime"></param>
	/// <returns></returns>
	public static string GetResttimeString(TimeSpan resttime)
	{
		TimeSpan timeSpanMinute = TimeSpan.FromMinutes(1);
		TimeSpan timeSpanHour = TimeSpan.FromHours(1);
		TimeSpan timeSpanDay = TimeSpan.FromDays(1);

		// Only the largest unit is shown, truncated: 1 h 59 min gives "1" plus the hour text.
		// Under a minute, negative seconds show as 0.
		if (resttime < timeSpanMinute)
		{
			return Mathf.Max(resttime.Seconds, 0) + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND);
		}

		if (resttime < timeSpanHour)
		{
			return resttime.Minutes + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_MINUTE);
		}

		if (resttime < timeSpanDay)
		{
			return resttime.Hours + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_HOUR);
		}

		return resttime.Days + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_DAY);
	}

	/// <summary>
	/// Dirty宣言（アトラスに変更があったときに強制書き換え）
	/// </summary>
	public static void SetDirty(GameObject gameObject)
	{
		// UIWidget/UILabelのdirty
		UIWidget baseWidget = gameObject.GetComponent<UIWidget>();
		if (baseWidget != null)
		{
			baseWidget.MarkAsChanged();
		}
		// The children search includes inactive objects and the object itself, so every widget in
		// the hierarchy is marked changed.
		var widetGets = gameObject.GetComponentsInChildren<UIWidget>(true);
		for (int i = 0, max = Util.Size(widetGets); i < max; ++i)
		{
			widetGets[i].MarkAsChanged();
		}
	}

	/// <summary>
	/// 引数で受け取った数値を万・億・兆の単位で出力する
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	public static string MakeDigitAggregationText(long value, int appendNum = 5)
	{
		// 各表記
		string digitTenQuadrillion = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DIGIT_TEN_QUADRILLION);
		string digitTrillion = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DIGIT_ONE_TRILLION);
		string digitHundredMillion = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DIGIT_HUNDRED_MILLION);
		string digitTenThousand = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DIGIT_TEN_THOUSAND);

		// Splits the value into groups of 10^16, 10^12, 10^8 and 10^4 plus a remainder below 10^4,
		// with each group's unit text taken from messages.
		int quotientTenQuadrillion = (int)((long)value / 10000000000000000);
		value -= (quotientTenQuadrillion * 10000000000000000);
		int quotientTrillion = (int)((long)value / 1000000000000);
		value -= (quotientTrillion * 1000000000000);
		int quotientHundredMillion = (int)((long)value / 100000000);
		value -= (quotientHundredMillion * 100000000);
		int quotientTenThousand = (int)((long)value / 10000);
		value -= (quotientTenThousand * 10000);
		int quotientRemainder = (int)value;

		int addNum = 0;
		StringBuilder sb = new StringBuilder();
		if (quotientTenQuadrillion > 0)
		{
			sb.Append(quotientTenQuadrillion.ToString());
			sb.Append(digitTenQuadrillion);
		}

		// addNum counts group positions once text has started, including zero groups. With
		// appendNum 2, 100000001 stops after the 10^8 and 10^4 positions and gives "1" plus the
		// 10^8 unit.
		if (sb.Length > 0 && ++addNum >= appendNum) return sb.ToString();

		if (quotientTrillion > 0)
		{
			// A group is zero-padded to 4 digits only when the group right above it is non-zero,
			// so 123456789 gives 1, then "2345", then "6789".
			string str = (quotientTenQuadrillion <= 0) ? quotientTrillion.ToString() : quotientTrillion.ToString().PadLeft(4, '0');
			sb.Append(str);
			sb.Append(digitTrillion);
		}

		if (sb.Length > 0 && ++addNum >= appendNum) return sb.ToString();

		if (quotientHundredMillion > 0)
		{
			string val = (quotientTrillion <= 0) ? quotientHundredMillion.ToString() : quotientHundredMillion.ToString().PadLeft(4, '0');
			sb.Append(val);
			sb.Append(digitHundredMillion);
		}

		if (sb.Length > 0 && ++addNum >= appendNum) return sb.ToString();

		if (quotientTenThousand > 0)
		{
			string val = (quotientHundredMillion <= 0) ? quotientTenThousand.ToString() : quotientTenThousand.ToString().PadLeft(4, '0');
			sb.Append(val);
			sb.Append(digitTenThousand);
		}

		if (sb.Length > 0 && ++addNum >= appendNum) return sb.ToString();

		string remainderStr = string.Empty;
		// When every higher group is zero the remainder is printed as is, so 0 gives "0".
		// Otherwise a non-zero remainder is padded: 100000001 gives "1", the 10^8 unit, then
		// "0001".
		if (quotientTenQuadrillion <= 0 && quotientTrillion <= 0 && quotientHundredMillion <= 0 && quotientTenThousand <= 0)
		{
			remainderStr = quotientRemainder.ToString();
		}
		else
		{
			if (quotientRemainder > 0)
			{
				remainderStr = quotientRemainder.ToString().PadLeft(4, '0');
			}
		}
		sb.Append(remainderStr);

		// 文字列を返却する
		return sb.ToString();
	}
}
