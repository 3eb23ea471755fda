/*
 * Shows the comeback bonus popup. Open chains OnDestroy onto the caller's callback and runs a
 * coroutine that loads three assets: the UI prefab, the event atlas and the number atlas. It then
 * instantiates the prefab under the UI root, fills its sprites and labels, and waits for the
 * root's opening animation. Only then does it listen for touch-up. A touch plays the out
 * animation, destroys the popup and invokes the chained callback. A null bonus skips all of this
 * and calls the callback at once.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カムバックボーナス
/// </summary>
public class UI_ComeBackController : MonoBehaviour
{
	/// <summary>
	/// NGUI markup: a hex colour tag closed by [-]. Item names use this colour, and expiry comments
	/// are red and superscripted.
	/// </summary>
	private const string DefaultItemNameFormat = "[614128]{0}[-]";
	private const string ExpireDateFormat = "[FF0000][sup]{0}[/sup][-]";

	private GameObject m_ComeBackBase = null;
	private Transform m_ComeBackRoot = null;
	private Animation m_ComeBackAnim = null;

	private UISprite m_ComeBackTop = null;
	private UISprite m_ComeBackBottom = null;
	private UISprite m_DateText = null;
	private UISprite m_PresentsBG = null;
	private UISprite m_TermBG = null;
	private UILabel m_LabelTerm = null;
	private UILabel m_LabelPresents = null;
	private UILabel m_LabelAttention = null;
	[SerializeField]
	private UIFont m_Font = null;


	/// <summary>
	/// Filled from children BottomParts1 to BottomParts4.
	/// </summary>
	private UISprite[] m_ComeBackBottomParts = new UISprite[4];
	/// <summary>
	/// Num1 shows the ones digit and Num2 the tens digit.
	/// </summary>
	private UISprite[] m_ComeBackNum = new UISprite[2];
	private Action m_OnComplete = null;

	public UI_ComeBackController() { }

	public void Open(DailyBonusModel.ComeBackBonus comeBackBonus, Action onComplete)
	{
		if (comeBackBonus != null)
		{
			// Delegates combine in order, so the caller's callback runs first and then OnDestroy
			// unloads this owner's resources. A null onComplete leaves only OnDestroy.
			onComplete += OnDestroy;
			StartCoroutine(OpenImp(comeBackBonus, onComplete));
		}
		else
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}

	IEnumerator OpenImp(DailyBonusModel.ComeBackBonus comeBackBonus,Action onComplete)
	{
		// The order matters. InitUI reads assets that LoadUIResources has already loaded, and
		// InitAnimations needs the Root found by InitUI.
		yield return StartCoroutine(LoadUIResources(comeBackBonus));
		yield return StartCoroutine(InitUI(comeBackBonus));
		yield return StartCoroutine(InitAnimations(comeBackBonus));

		m_OnComplete = onComplete;
		// Touch is subscribed only after the opening animation ends, so earlier taps do nothing.
		Gesture.onTouchUpE += OnTouchUp;
	}

	IEnumerator LoadUIResources(DailyBonusModel.ComeBackBonus comeBackBonus)
	{
		var paths = new List<string>();
		paths.Add(AssetModel.ComeBackBonus.GetUIAssetPath());
		paths.Add(AssetModel.ComeBackBonus.GetAtlasAssetPath(comeBackBonus.eventName));
		paths.Add(AssetModel.ComeBackBonus.GetNumAtlasAssetPath(comeBackBonus.eventName));
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	IEnumerator InitUI(DailyBonusModel.ComeBackBonus comeBackBonus)
	{
		// The prefab loaded in LoadUIResources is instantiated and reset to identity scale,
		// position and rotation under the UI root.
		m_ComeBackBase = Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.ComeBackBonus.GetUIAssetPath())) as GameObject;
		m_ComeBackBase.transform.SetParent(Singleton<UIManager>.I.UIRoot.transform);
		m_ComeBackBase.transform.localScale = new Vector3(1f, 1f, 1f);
		m_ComeBackBase.transform.localPosition = new Vector3(0f, 0f, 0f);
		m_ComeBackBase.transform.localRotation = Quaternion.identity;
		// All named parts and the Animation component are looked up under this Root.
		m_ComeBackRoot = Util.SearchTransform(m_ComeBackBase.transform, "Root");

		InitUIParts(comeBackBonus);

		yield return null;
	}

	void InitUIParts(DailyBonusModel.ComeBackBonus comeBackBonus)
	{
		m_ComeBackTop = Util.SearchTransform(m_ComeBackRoot, "TopBG").GetComponent<UISprite>();
		m_ComeBackBottom = Util.SearchTransform(m_ComeBackRoot, "BottomBG").GetComponent<UISprite>();
		m_PresentsBG = Util.SearchTransform(m_ComeBackRoot, "PresentsBG").GetComponent<UISprite>();
		m_LabelPresents = Util.SearchTransform(m_ComeBackRoot, "Presents").GetComponent<UILabel>();
		m_LabelTerm = Util.SearchTransform(m_ComeBackRoot, "Term").GetComponent<UILabel>();
		m_LabelAttention = Util.SearchTransform(m_ComeBackRoot, "Attention").GetComponent<UILabel>();
		m_TermBG = Util.SearchTransform(m_ComeBackRoot, "TermBG").GetComponent<UISprite>();

		// Date is the only part checked for absence. The other parts are dereferenced directly.
		var dateTransform = Util.SearchTransform(m_ComeBackRoot, "Date");
		if (dateTransform != null)
		{
			m_DateText = dateTransform.GetComponent<UISprite>();
		}

		for (int i = 0; i < m_ComeBackNum.Length; i++)
		{
			m_ComeBackNum[i] = Util.SearchTransform(m_ComeBackRoot.transform, "Num" + (i + 1)).GetComponent<UISprite>();
		}

		for (int i = 0; i < m_ComeBackBottomParts.Length; i++)
		{
			m_ComeBackBottomParts[i] = Util.SearchTransform(m_ComeBackRoot.transform, "BottomParts" + (i + 1)).GetComponent<UISprite>();
		}

		// 復帰日数代入.
		int day = comeBackBonus.count;
		UIAtlas numAtlas = (Singleton<ResourceManager>.I.Load(AssetModel.ComeBackBonus.GetNumAtlasAssetPath(comeBackBonus.eventName)) as GameObject).GetComponent<UIAtlas>();
		// 数字が一桁なら、位置調整
		if (day < 10)
		{
			Vector3 middlePos = (m_ComeBackNum[0].transform.localPosition + m_ComeBackNum[1].transform.localPosition) * 0.5f;
			m_ComeBackNum[0].transform.localPosition = middlePos;
			m_ComeBackNum[1].gameObject.SetActive(false);
		}

		// Digits are taken from least significant upward. For day 23, Num1 gets sprite Num3 and
		// Num2 gets Num2. For 123 only the lower two digits, 3 and 2, are shown.
		for (int i = 0; i < m_ComeBackNum.Length; i++)
		{
			var num = day % 10;
			day = day / 10;
			m_ComeBackNum[i].atlas = numAtlas;
			m_ComeBackNum[i].spriteName = string.Format("Num{0}", num);
		}

		if (m_DateText != null)
		{
			m_DateText.atlas = numAtlas;
			m_DateText.spriteName = "Date";
		}

		UIAtlas atlas = (Singleton<ResourceManager>.I.Load(AssetModel.ComeBackBonus.GetAtlasAssetPath(comeBackBonus.eventName)) as GameObject).GetComponent<UIAtlas>();
		m_ComeBackTop.atlas = atlas;
		m_ComeBackTop.spriteName = string.Format("TopBG", comeBackBonus.eventName);
		m_ComeBackBottom.atlas = atlas;
		m_ComeBackBottom.spriteName = string.Format("BottomBG", comeBackBonus.eventName);

		for (int i = 0; i < m_ComeBackBottomParts.Length; i++)
		{
			m_ComeBackBottomParts[i].atlas = atlas;
			m_ComeBackBottomParts[i].spriteName = string.Format("BottomParts", comeBackBonus.eventName);
		}

		m_PresentsBG.atlas = atlas;
		m_PresentsBG.spriteName = string.Format("PresentsBG", comeBackBonus.eventName);
		m_LabelTerm.bitmapFont = m_Font;
		m_LabelTerm.text = comeBackBonus.term;
		m_TermBG.atlas = atlas;
		m_TermBG.spriteName = string.Format("TermBG", comeBackBonus.eventName);
		// The term background grows by the label's width, so it stretches with the term text.
		m_TermBG.width += m_LabelTerm.width;
		m_LabelPresents.bitmapFont = m_Font;

		var builder = new StringBuilder();
		// Items after the first begin on a new line. An item with a non-empty comment gets that
		// comment on the following line in the expiry format.
		for (int i = 0; i < comeBackBonus.getBonus.Count; i++)
		{
			if (i > 0) builder.AppendLine(string.Empty);

			var item = comeBackBonus.getBonus[i];
			string name = item.name;
			builder.Append(string.Format(DefaultItemNameFormat, name));

			if (string.IsNullOrEmpty(item.comment)) continue;
			builder.AppendLine(string.Empty);
			builder.Append(string.Format(ExpireDateFormat, item.comment));
		}
		m_LabelPresents.text = builder.ToString();

		m_LabelAttention.bitmapFont = m_Font;
		// Literal backslash-n sequences in the attention text become real line breaks.
		m_LabelAttention.text = comeBackBonus.attention.Replace("\\n", Environment.NewLine);
	}

	IEnumerator InitAnimations(DailyBonusModel.ComeBackBonus comeBackBonus)
	{
		// The code waits until the animation that plays on the Root finishes before the popup
		// accepts touches.
		m_ComeBackAnim = m_ComeBackRoot.GetComponent<Animation>();

		while (m_ComeBackAnim.isPlaying)
		{
			yield return null;
		}
	}

	/// <summary>
	/// A touch-up anywhere on screen plays the decide sound and closes the popup.
	/// </summary>
	void OnTouchUp(Vector2 pos)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
		StartCoroutine(Close(m_OnComplete));
	}

	IEnumerator Close(Action onComplete)
	{
		// The handler is removed before the out animation, so further taps cannot start a second
		// Close.
		Gesture.onTouchUpE -= OnTouchUp;
		m_ComeBackAnim.Play("out_comeback");

		while (m_ComeBackAnim.isPlaying)
		{
			yield return null;
		}

		// Only the instantiated popup is destroyed, not this component.
		Destroy(m_ComeBackBase.gameObject);

		if (onComplete != null)
		{
			onComplete();
		}
	}

	void OnDestroy()
	{
		// Unloading happens only while the ResourceManager singleton reports valid. This method
		// runs from the callback chain and also when Unity destroys the component.
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
