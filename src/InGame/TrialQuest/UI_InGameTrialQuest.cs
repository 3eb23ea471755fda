/*
 * Counts the damage dealt during a trial quest and draws it as three sprite-digit readouts: total,
 * normal and elemental. Setup builds ten reusable digit sprites for each readout. The damage
 * callbacks add to the shared counters, capped at 999999999, and redraw through UpdateDegit, which
 * lays out digits and unit sprites and centres them. Passing the 100,000,000 total plays a one-off
 * sound and effect, and the reset button zeroes all three counters. The effect objects are tracked
 * so OnDestroy can remove any still alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_InGameTrialQuest : QuestTypeEventListener
{
	// クエストに依存するため、ここに定数を定義。
	private const int DAMAGE_NUM_FONT_MAX = 10;
	private const int BOADER_NUM_1 = 100000;
	private const int BOADER_NUM_2 = 100000000;
	private const int BOADER_MIN_VALUE_1 = 1;
	private const int BOADER_MIN_VALUE_2 = 10000;
	private const int MAX_VALUE = 999999999;
	private const string PREFIX_NUM_1 = "num_";
	private const string PREFIX_NUM_2 = "num2_";
	private const int BOADER_UP_EFFECT_ID = 11899;
	private const string BOADER_UP_SOUND = "dl_trialquest_font";

	private const string COUNTUP_SCALE_TWEEN_NAME = "CountupScale";

	[SerializeField]
	private Transform m_NumRoot;
	[SerializeField]
	private Transform m_NormalNumRoot;
	[SerializeField]
	private Transform m_ElementalNumRoot;
	[SerializeField]
	private Transform m_ScoreBaseRoot;
	[SerializeField]
	private UIButton m_ResetButton;
	[SerializeField]
	private UIAnchor[] m_Anchors;

	private enum AnchorPos
	{
		TOP,
		TOP_RIGHT,
		TOP_LEFT,
		NONE,
	}
	private AnchorPos currentAnchor = AnchorPos.NONE;

	// 合計ダメージ
	private int totalDamage = 0;
	// 通常合計ダメージ
	private int normalDamage = 0;
	// 属性合計ダメージ
	private int elementalDamage = 0;

	private List<UISprite> damageNumFontList = new List<UISprite>(DAMAGE_NUM_FONT_MAX);
	private List<UISprite> damageNumFontListNormal = new List<UISprite>(DAMAGE_NUM_FONT_MAX);
	private List<UISprite> damageNumFontListElemental = new List<UISprite>(DAMAGE_NUM_FONT_MAX);

	private ConfigModel.Param.FriendIconPos currentHandnessType = ConfigModel.Param.FriendIconPos.Unknown;

	private List<GameObject> effectList = new List<GameObject>(0);

	/// <summary>
	/// Nothing in this class reads this value.
	/// </summary>
	public int debug_add_value = 10000000;

	void Update()
	{
		AlignmentAnchor();
	}

	void OnDestroy()
	{
		for (int i = 0; i < effectList.Count; i++)
		{
			Destroy(effectList[i]);
		}

		effectList.Clear();
	}

	private AnchorPos GetAnchor()
	{
		return AnchorPos.TOP_LEFT;
	}

	private void AlignmentAnchor()
	{
		// GetAnchor always returns TOP_LEFT, so the first Update moves currentAnchor from NONE to
		// TOP_LEFT and every later call returns early.
		AnchorPos anchorPos = GetAnchor();

		if (currentAnchor == anchorPos)
		{
			return;
		}

		switch (anchorPos)
		{
			case AnchorPos.TOP_RIGHT:
				break;
			case AnchorPos.TOP_LEFT:
				break;
		}

		currentAnchor = anchorPos;
	}

	public override List<string> GetPreloadPaths()
	{
		List<string> list = new List<string>();
		list.Add(AssetModel.Effect.GetAssetPath(BOADER_UP_EFFECT_ID));
		list.Add(AssetModel.Sound.GetAssetPath(BOADER_UP_SOUND));

		return list;
	}

	public override void Setup(QuestGenerateModel.Param generate)
	{
		for (int i = 0; i < m_Anchors.Length; i++)
		{
			m_Anchors[i].uiCamera = Singleton<UIManager>.I.UICamera.camera;
		}

		// All three lists receive the same number of sprites, which AllDigitDisable relies on when
		// it indexes them with one counter.
		for (int i = 0; i < DAMAGE_NUM_FONT_MAX; i++)
		{
			damageNumFontList.Add(CreateFont(m_NumRoot));
			damageNumFontListNormal.Add(CreateFont(m_NormalNumRoot));
			damageNumFontListElemental.Add(CreateFont(m_ElementalNumRoot));
		}

		// 表示をセットアップ
		UpdateDegit(false);

		// The reset button is moved under the in-game header character root, outside this object's
		// hierarchy.
		m_ResetButton.transform.SetParent(Singleton<InGameManager>.I.InGameUI.headerCharaRoot.transform);
	}

	public override void OnCharacterDamaged(Character chara, DamageData damage, int damageValue)
	{
		// 敵以外には反応しない。
		if (!chara.IsEnemy())
		{
			return;
		}

		// ローリングしていたら反応しない。
		if (damage != null && damage.IsRollOver)
		{
			return;
		}

		// 燃焼中だったら反応しない。
		if (damage != null && damage.IsBurning)
		{
			return;
		}

		int tmpTotal = totalDamage;

		int elemental_damage = 0;

		// 属性ダメージは属性加算
		if (damage != null)
		{
			elemental_damage = damage.ElementDamageValue;
		}

		// Example: damageValue 1000 with ElementDamageValue 300 adds 700 to normal, 300 to
		// elemental and 1000 to the total; a negative remainder is clamped to 0.
		int normal_damage = damageValue - elemental_damage;

		if (normal_damage < 0)
		{
			normal_damage = 0;
		}

		//HPダメージは通常に加算しない
		if (damage != null && damage.AttackHitType == (int)AttackHit.Type.HP_DAMAGE && damage.IsHpRateDamage)
		{
			// HP-rate damage adds nothing, so the total stays the same and the update below is
			// skipped.
			normal_damage = 0;
			elemental_damage = 0;
		}

		//総量吸収は通常に加算しない
		if (damage != null && damage.AttackHitType == (int)AttackHit.Type.HP_DRAIN)
		{
			// A drain keeps its elemental part but adds no normal damage.
			normal_damage = 0;
		}

		// 合計に通常属性ダメージを加算
		tmpTotal += normal_damage + elemental_damage;
		if (MAX_VALUE < tmpTotal)
		{
			tmpTotal = MAX_VALUE;
		}

		// 合計を更新したら表示CGを再実行する。
		if (tmpTotal != totalDamage)
		{
			// Fires only on the hit that crosses 100,000,000, not on later hits above it.
			if (totalDamage < BOADER_NUM_2 && BOADER_NUM_2 <= tmpTotal)
			{
				StartCoroutine(PlayEffect(null, m_NumRoot.position, BOADER_UP_EFFECT_ID));
			}

			totalDamage = tmpTotal;

			// 属性の場合は属性にも加算
			elementalDamage += elemental_damage;
			if (elementalDamage > MAX_VALUE)
			{
				elementalDamage = MAX_VALUE;
			}

			// 通常も
			normalDamage += normal_damage;
			if (normalDamage > MAX_VALUE)
			{
				normalDamage = MAX_VALUE;
			}

			UpdateDegit(true);
		}
	}

	/// <summary>
	/// Unlike the character path, there is no filtering and damage must be non-null; the normal
	/// counter is set from its pre-hit value plus DamageValue.
	/// </summary>
	public override void OnObjectDamaged(BreakableObjectBase obj, DamageData damage)
	{
		int tmpTotal = totalDamage;
		int tmpNormalDamage = normalDamage;

		tmpTotal += damage.DamageValue + damage.ElementDamageValue;
		tmpNormalDamage += damage.DamageValue;

		if (MAX_VALUE < tmpTotal)
		{
			tmpTotal = MAX_VALUE;
		}

		if (tmpTotal != totalDamage)
		{
			if (totalDamage < 100000000 && 100000000 <= tmpTotal)
			{
				StartCoroutine(PlayEffect(null, m_NumRoot.position, BOADER_UP_EFFECT_ID));
			}

			totalDamage = tmpTotal;

			normalDamage = tmpNormalDamage;

			if (normalDamage > MAX_VALUE)
			{
				normalDamage = MAX_VALUE;
			}

			elementalDamage += damage.ElementDamageValue;
			if (elementalDamage > MAX_VALUE)
			{
				elementalDamage = MAX_VALUE;
			}

			UpdateDegit(true);
		}
	}

	private UISprite CreateFont(Transform root)
	{
		// Each digit is a separate prefab instance, hidden until SetupFont gives it a sprite name.
		GameObject numObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/TrialQuest/TrialQuestNum"));
		numObject.transform.SetParent(root);
		numObject.transform.localPosition = Vector3.zero;
		numObject.transform.localScale = Vector3.one;
		numObject.SetActive(false);

		UISprite sprite = numObject.GetComponent<UISprite>();

		return sprite;
	}

	public void UpdateDegit(bool isTween)
	{
		AllDigitDisable();

		// Totals of 100,000,000 and above switch to the num2_ sprite set at a smaller scale.
		if (BOADER_NUM_2 <= totalDamage)
		{
			ProcUpdateDegit(totalDamage, damageNumFontList, 0.55f, 0.9f, PREFIX_NUM_2, isTween);
		}
		else
		{
			ProcUpdateDegit(totalDamage, damageNumFontList, 1.0f, 0.85f, PREFIX_NUM_1, isTween);
		}

		ProcUpdateDegit(normalDamage, damageNumFontListNormal, 0.45f, 0.85f, PREFIX_NUM_1, isTween);
		ProcUpdateDegit(elementalDamage, damageNumFontListElemental, 0.45f, 0.85f, PREFIX_NUM_1, isTween);
	}

	private void ProcUpdateDegit(int damage, List<UISprite> fontList, float scale, float widthScale, string fontPrefix, bool isTween)
	{
		int tmpDamage = damage;
		int pos = 0;
		string str = string.Empty;

		float dx = 0;

		if (BOADER_NUM_2 <= damage)
		{
			// Large values are shown in units of 10,000. Example: 123456789 becomes "12345", drawn
			// as 1, the "oku" sprite, 2345, the "man" sprite.
			tmpDamage /= 10000;
			str = tmpDamage.ToString();

			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];

				dx += SetupFont(fontList[pos], fontPrefix + c, dx, scale, widthScale);
				pos++;

				if (str.Length - i == 5)
				{
					dx += SetupFont(fontList[pos], fontPrefix + "oku", dx, scale, widthScale);
					pos++;
				}
				else if (str.Length - i == 1)
				{
					dx += SetupFont(fontList[pos], fontPrefix + "man", dx, scale, widthScale);
					pos++;
				}
			}
		}
		else
		{
			// Below the large-number threshold the value is shown whole, with "man" after the
			// digit that has four digits to its right: 123456 is drawn as 12, "man", 3456, and
			// values under 10,000 get no unit sprite.
			tmpDamage /= 1;
			str = tmpDamage.ToString();

			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];

				dx += SetupFont(fontList[pos], fontPrefix + c, dx, scale, widthScale);
				pos++;

				if (str.Length - i == 5)
				{
					dx += SetupFont(fontList[pos], fontPrefix + "man", dx, scale, widthScale);
					pos++;
				}

			}
		}

		// dx is the summed width of the laid-out sprites; shifting every sprite by -dx/2 centres
		// the row on its root. Hidden sprites are shifted too, but SetupFont sets an absolute
		// position before any sprite is reused.
		float halfWidth = -dx / 2;

		// センターアライメントの調整
		for (int i = 0; i < fontList.Count; i++)
		{
			Vector3 pos2 = fontList[i].gameObject.transform.localPosition;
			pos2.x += halfWidth;
			fontList[i].gameObject.transform.localPosition = pos2;
		}
		if (isTween)
		{
			// Started by name so BeatDegitImp can run as a coroutine; it animates all three roots.
			StartCoroutine("BeatDegitImp");
		}
	}

	private float SetupFont(UISprite sprite, string name, float pos_x, float scale, float widthScale)
	{
		sprite.spriteName = name;
		sprite.gameObject.SetActive(true);
		sprite.MakePixelPerfect();
		sprite.gameObject.transform.localPosition = new Vector3(pos_x, 0, 0);
		sprite.gameObject.transform.localScale = new Vector3(scale, scale, scale);

		// The returned advance is narrower than the scaled sprite (widthScale below 1), so the
		// digits overlap slightly.
		return sprite.width * scale * widthScale;
	}

	private IEnumerator BeatDegitImp()
	{
		// Stops a running pulse on the total root and waits a frame before restarting, so repeated
		// hits restart the pulse instead of stacking.
		iTween.StopByName(m_NumRoot.gameObject, COUNTUP_SCALE_TWEEN_NAME);

		yield return 0;

		CountUpAnimation(m_NumRoot.gameObject);
		CountUpAnimation(m_NormalNumRoot.gameObject);
		CountUpAnimation(m_ElementalNumRoot.gameObject);
	}

	private void CountUpAnimation(GameObject root)
	{
		// Each pulse starts at 1.3x and eases back to normal size over 0.5 seconds.
		root.transform.localScale = Vector3.one * 1.3f;

		iTween.ScaleTo(root, iTween.Hash("name", COUNTUP_SCALE_TWEEN_NAME, "scale", new Vector3(1f, 1f, 1f), "time", 0.5f));
	}

	public void AllDigitDisable()
	{
		for (int i = 0; i < damageNumFontList.Count; i++)
		{
			damageNumFontList[i].gameObject.SetActive(false);
			damageNumFontListNormal[i].gameObject.SetActive(false);
			damageNumFontListElemental[i].gameObject.SetActive(false);
		}
	}

	public void OnButton()
	{
		// Zeroing the counters lets the next crossing of 100,000,000 play the effect again.
		totalDamage = 0;
		normalDamage = 0;
		elementalDamage = 0;

		ResetScaleNumRoot();
		UpdateDegit(false);
	}

	private void ResetScaleNumRoot()
	{
		iTween.StopByName(m_NumRoot.gameObject, COUNTUP_SCALE_TWEEN_NAME);

		m_NumRoot.transform.localScale = Vector3.one;
	}

	public override void OnHandnessTypeChanged(InGameEventChangeHandednessType ev)
	{
		ConfigModel.Param.FriendIconPos hendness = Singleton<GlobalDataManager>.I.m_Config.friendIcon;
		// An unset preference is treated as right-handed.
		if (hendness == ConfigModel.Param.FriendIconPos.Unknown)
		{
			hendness = ConfigModel.Param.FriendIconPos.R;
		}

		// Positions change only when the handedness differs from the last one applied; the left
		// layout mirrors the right one on x.
		if (hendness != currentHandnessType)
		{
			currentHandnessType = hendness;

			switch (currentHandnessType)
			{
				case ConfigModel.Param.FriendIconPos.R:
					m_ScoreBaseRoot.transform.localPosition = new Vector3(-40.0f, 0.0f, 0.0f);
					m_ResetButton.transform.localPosition = new Vector3(-91.0f, -500.0f, 0.0f);
					break;
				case ConfigModel.Param.FriendIconPos.L:
					m_ScoreBaseRoot.transform.localPosition = new Vector3(40.0f, 0.0f, 0.0f);
					m_ResetButton.transform.localPosition = new Vector3(91.0f, -500.0f, 0.0f);
					break;
			}
		}
	}

	protected IEnumerator PlayEffect(Transform parent, Vector3 pos, int effectId)
	{
		Singleton<SoundManager>.I.PlaySplitSE(BOADER_UP_SOUND, false, 0.0f, false, false, -1f);

		GameObject effectObject = Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.Effect.GetAssetPath(effectId))) as GameObject;

		effectObject.gameObject.SetActive(false);
		effectObject.transform.parent = parent;
		effectObject.transform.localScale = Vector3.one;
		effectObject.transform.localEulerAngles = Vector3.zero;
		effectObject.transform.position = pos;
		Util.SetLayerInChildren(effectObject.transform, LayerMask.NameToLayer("WCAT_UI"));
		effectObject.gameObject.SetActive(true);

		// Waits at least 2 seconds, or longer if any particle system's start delay plus lifetime
		// is longer.
		float wait_time = 2.0f;
		ParticleSystem[] particle = effectObject.GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem par in particle)
		{
			// レンダーキューを強制的に上書き
			foreach (Material mat in par.renderer.sharedMaterials)
			{
				// Overwrites the render queue on the shared materials, so the change reaches every
				// user of those materials.
				mat.renderQueue = 4000;
			}
			if (wait_time < par.startDelay + par.startLifetime)
				wait_time = par.startDelay + par.startLifetime;
		}

		// Tracked so OnDestroy can destroy the effect if this object goes away before the wait
		// ends.
		effectList.Add(effectObject);
		yield return new WaitForSeconds(wait_time);

		// The null check covers an effect already destroyed, for example by OnDestroy.
		if (effectObject != null)
		{
			effectList.Remove(effectObject);
			Destroy(effectObject);
		}
	}
}
