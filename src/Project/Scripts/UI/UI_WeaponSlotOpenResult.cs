/*
 * Plays the result sequence after a weapon's custom slots are upgraded, comparing the weapon
 * before and after. Open stores both weapons and calls Setup, which requests the effect and logo
 * assets. Once they load, the skill rows are filled from the old weapon's state and the success or
 * great-success logo plays. When the logo animation ends, an iTween moves the current level gauge
 * from the old to the new experience. CompleteGauge then either opens the matching slot and moves
 * on to the next gauge, or stops and shows the buttons. The steps share m_StartIndex and the exp
 * fields, so they run strictly one after another through coroutines and callbacks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_WeaponSlotOpenResult : MonoBehaviour
{
	/// <summary>背景スプライト.</summary>
	[SerializeField]
	private UISprite m_SpriteBG;
	/// <summary>名前.</summary>
	[SerializeField]
	private UILabel		m_LabelName;
	/// <summary>ゲージ数.</summary>
	[SerializeField]
	private UILabel		m_LabelGaugeNum;

	/// <summary>ロゴオブジェクト.</summary>
	[SerializeField]
	private GameObject m_ObjLogo;

	/// <summary>続けるボタンオブジェクト.</summary>
	[SerializeField]
	private GameObject m_ObjButtonContinue;

	/// <summary>ボタンオブジェクト.</summary>
	[SerializeField]
	private GameObject m_ObjButton;

	/// <summary>ゲージ演出オブジェクト.</summary>
	[SerializeField]
	private GameObject m_ObjGaugeEffect;

	/// <summary>
	/// One row per custom slot. The count of this list is the slot count used to map a combine
	/// level to a slot index and slot level. m_ObjSlotOpenAnim is indexed by the same slot index.
	/// </summary>
	[SerializeField]
	private List < UI_WeaponCustomDetailItem> m_SkillDetailItems = new List < UI_WeaponCustomDetailItem>();

	/// <summary>ゲージ.</summary>
	[SerializeField]
	private List <UISlider> m_SliderGauges = new List<UISlider>();

	/// <summary>スロットオープンアニメオブジェクト.</summary>
	[SerializeField]
	private List < GameObject > m_ObjSlotOpenAnim = new List < GameObject >();

	/// <summary>レリースエフェクトID.</summary>
	[SerializeField]
	private int	m_IntReleaseEffectId = 6276;

	/// <summary>ゲージ演出エフェクトID.</summary>
	[SerializeField]
	private int	m_IntGaugeEffectId = 6281;

	/// <summary>カスタム枠全解放用エフェクトID.</summary>
	[SerializeField]
	private int	m_IntAllReleaseEffectId = 6282;
	/// <summary>
	/// Weapon state after the upgrade. Target gauge values, max level and the end experience come
	/// from it.
	/// </summary>
	private WeaponModel.Param m_NewWeapon;
	/// <summary>
	/// Weapon state before the upgrade. Starting gauge values, starting experience and the initial
	/// skill row state come from it.
	/// </summary>
	private WeaponModel.Param m_OldWeapon;
	private List<UI_WeaponSkillDetail.Skill> m_Skills = new List<UI_WeaponSkillDetail.Skill>();

	/// <summary>
	/// Receives true when the continue button is pressed, and false for any other button or for
	/// ForceClose.
	/// </summary>
	private Action <bool> m_OnClose = null;
	// アセットパス
	private List<string> m_paths = new List<string>();

	// 開始位置
	private int m_StartIndex = -1;
	// ロゴPath
	private string m_LogoGreatPath = "Logo/Prefabs/WeaponShop/logo_weaponshop_GreatSuccess.prefab";
	private string m_LogoSuccessPath = "Logo/Prefabs/WeaponShop/logo_weaponshop_Success.prefab";
	private string m_LogoSlotFullPath = "Logo/Prefabs/WeaponShop/logo_fullslot.prefab";

	// ロゴオブジェクト
	private GameObject m_RankLogoObj = null;

	/// <summary>
	/// Effects are kept so DestroyEffect can remove them before a new one is created and when this
	/// object is destroyed.
	/// </summary>
	private EffectController m_EffectRelease = null;
	private EffectController m_EffectGauge = null;
	private EffectController m_EffectSlotFull = null;

	private bool m_IsGreatSuccess = false;

	/// <summary>
	/// Experience still needed for the current gauge level before and after the upgrade. The label
	/// counts down from the first to the second.
	/// </summary>
	private int m_OldExp = 0;
	private int m_NewExp = 0;
	/// <summary>
	/// New experience capped at the current level's requirement. CompleteGauge compares it against
	/// that requirement to decide whether the level was reached.
	/// </summary>
	private int m_CompleteExp = 0;

	/// <summary>
	/// Incremented on each gauge update so the count sound plays only on every second update.
	/// </summary>
	private int	m_CountSE = 0;

	void OnDestroy()
	{
		// Effects, loaded assets and the instantiated logo are all released here, in case the
		// sequence is still running when the object goes away.
		DestroyEffect();
		// アンロード
		if( m_paths.Count > 0 && Singleton<ResourceManager>.IsValid() )
			Singleton<ResourceManager>.I.Unload(m_paths
				, this
				);
		if( m_RankLogoObj != null )
		{
			Destroy(m_RankLogoObj);
			m_RankLogoObj = null;
		}
	}

	/// <summary>
	/// エフェクトの破棄
	/// </summary>
	private void DestroyEffect()
	{
		// When the EffectManager is not valid, nothing is destroyed and the fields keep their
		// references.
		if(Singleton<EffectManager>.IsValid() == true)
		{
			if(m_EffectRelease != null)
			{
				Singleton<EffectManager>.I.Destroy(m_EffectRelease);
				m_EffectRelease = null;
			}
			if(m_EffectGauge != null)
			{
				Singleton<EffectManager>.I.Destroy(m_EffectGauge);
				m_EffectGauge = null;
			}
			if(m_EffectSlotFull != null)
			{
				Singleton<EffectManager>.I.Destroy(m_EffectSlotFull);
				m_EffectSlotFull = null;
			}
		}
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="weaponNew">武器</param>
	/// <param name="weaponOld">武器Old</param>
	/// <param name="isGreatSuccess">大幸運の場合 true</param>
	public void Open(WeaponModel.Param weaponNew, WeaponModel.Param weaponOld, bool isGreatSuccess, Action<bool> onComplete = null)
	{
		m_NewWeapon = weaponNew;
		m_OldWeapon = weaponOld;
		m_IsGreatSuccess = isGreatSuccess;

		m_OnClose = onComplete;
		// The message acts as a format string with the new weapon's name as its argument.
		m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_NAME), m_NewWeapon.name);
		// The background and buttons stay hidden until the logo animation and the gauge sequence
		// reach their points.
		m_SpriteBG.gameObject.SetActive(false);
		m_ObjButton.gameObject.SetActive(false);
		Setup();
	}

	private void Setup()
	{
		InitSkillDetailItems();
		// @追加アセット fullslot
		m_paths.Clear();
		m_paths.Add(AssetModel.Effect.GetAssetPath(m_IntReleaseEffectId));
		m_paths.Add(AssetModel.Effect.GetAssetPath(m_IntGaugeEffectId));
		m_paths.Add(!m_IsGreatSuccess ? m_LogoSuccessPath : m_LogoGreatPath);
		// The slot-full logo and its effect are loaded only when the new weapon has every slot
		// open.
		if(m_NewWeapon.Combine.IsAllOpenSlot == true)
		{
			m_paths.Add(m_LogoSlotFullPath);
			m_paths.Add(AssetModel.Effect.GetAssetPath(m_IntAllReleaseEffectId));
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_paths
		, this,(asset)
		=>{
			if(asset.Error != App.Network.Error.NONE)
			{
				// Yes reruns the whole Setup and so requests the assets again. Any other choice
				// leaves for the fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error,(sel)
				=>{
					if(sel == Dialog.Result.Yes)
					{
						Setup();
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			// Skills must be built before the detail items, because SetupSkillDetailItems reads
			// m_Skills.
			SetupSkills();
			SetupSkillDetailItems();

		}, true, false, true);

		// Runs right away, without waiting for the asset load.
		m_ObjLogo.transform.localScale = Vector3.one * Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
	}
	#region -ボタン制御-

	/// <summary>
	/// 閉じる
	/// </summary>
	private void Close()
	{
		if(m_OnClose != null)
			m_OnClose(false);
	}

	private void Continue()
	{
		if(m_OnClose != null)
			m_OnClose(true);
	}
	/// <summary>
	/// 強制クローズ
	/// </summary>
	public void ForceClose()
	{
		Close();
	}
	#endregion


	/// <summary>
	/// 初期化
	/// </summary>
	private void InitSkillDetailItems()
	{
		for(var i = 0; i < m_SkillDetailItems.Count; ++i)
		{
			var item = m_SkillDetailItems[i];
			if(item == null)
				continue;
			// Every row is reset to an empty, hidden state, so rows left over from an earlier Open
			// do not show.
			item.Setup(i, null, UI_WeaponCustomDetailItem.DisplayType.None);
			item.gameObject.SetActive(false);
		}
		for(int j = 0; j < m_SliderGauges.Count; j++)
		{
			if(m_SliderGauges[j] != null)
			{
				m_SliderGauges[j].gameObject.SetActive(false);
				m_SliderGauges[j].value = 0.0f;
			}
		}
	}


	/// <summary>
	/// スキル詳細のセットアップ.
	/// </summary>
	private void SetupSkillDetailItems()
	{
		for(int i = 0; i < m_Skills.Count; i++)
		{
			UI_WeaponSkillDetail.Skill skill = m_Skills[i];
			// Skills beyond the number of rows are skipped.
			if(skill == null || m_SkillDetailItems.Count <= i)
				continue;

			var item = m_SkillDetailItems[i];
			if(item == null)
				continue;
			item.gameObject.SetActive(true);
			item.Setup(i, skill, UI_WeaponCustomDetailItem.DisplayType.Result);
		}

		// ゲージ初期化
		m_StartIndex = m_OldWeapon.GetCurrentCombineLv();
		int maxLv = m_NewWeapon.GetMaxCombineLv();
		for(int i = 0, max = m_SliderGauges.Count; i < max; ++i)
		{
			int gaugeLv = i + 1;
			var gauge = m_SliderGauges[i];
			// Example with old level 2 and max level 4: gauges for levels 1, 2 and 5 and up are
			// hidden and full. Gauges for levels 3 and 4 take the old weapon's values, and only
			// level 3, at index 2, is shown.
			if(m_StartIndex >= gaugeLv || gaugeLv > maxLv)
			{
				gauge.gameObject.SetActive(false);
				gauge.value = 1.0f;
			}
			else
			{
				gauge.gameObject.SetActive(gaugeLv == m_StartIndex+1);
				gauge.value = m_OldWeapon.CalcCombineExpGaugeValue(gaugeLv);
			}
		}
		SetExpNum();

		// ここで大幸運・幸運のアニメーション再生
		PlayGreatSuccess();

	}

	/// <summary>
	/// 大幸運・幸運アニメ終了後ゲージ増加
	/// </summary>
	private void PlayAddExp()
	{
		// When the old level already equals or exceeds the gauge count, no tween starts and the
		// sequence stops here without showing the buttons.
		if(m_StartIndex >= 0 && m_StartIndex < m_SliderGauges.Count)
		{
			// iTween calls UpdateGauge and CompleteGauge by name on this GameObject, so those
			// method names must stay as they are.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 1.0f, "delay", 0.5f, "onupdate", "UpdateGauge", "oncomplete", "CompleteGauge"));

			m_CountSE = 0;
			// Recomputes the counters for the gauge now indexed by m_StartIndex, which
			// CompleteGauge may have just advanced.
			SetExpNum();
		}
	}

	/// <summary>
	/// 経験値セット
	/// </summary>
	private void SetExpNum()
	{
		if(m_NewWeapon == null || m_OldWeapon == null)
			return;

		int gaugeLv = m_StartIndex + 1;
		int requireExp = m_NewWeapon.GetRequiredCombineExp(gaugeLv);
		// Example: requirement 100 for this level, 40 for the previous one, old exp 60 and new exp
		// 150. startExp is 60 and currentExp is 100, giving m_OldExp 40, m_NewExp 0 and
		// m_CompleteExp 100.
		int startExp = Mathf.Max(m_OldWeapon.GetCurrentCombineExp(), m_NewWeapon.GetRequiredCombineExp(gaugeLv - 1));
		int currentExp = Mathf.Min(m_NewWeapon.GetCurrentCombineExp(), requireExp);

		m_OldExp = requireExp - startExp;
		m_NewExp = requireExp - currentExp;
		m_CompleteExp = currentExp;

		m_LabelGaugeNum.text = m_OldExp.ToString("#,0");
	}

	/// <summary>
	/// ゲージを更新
	/// </summary>
	private void UpdateGauge(float val)
	{
		int gaugeLv = m_StartIndex + 1;
		// val runs from 0 to 1, so the slider moves from the old weapon's fill to the new weapon's
		// fill for this level.
		float gaugeValue = Mathf.Lerp(m_OldWeapon.CalcCombineExpGaugeValue(gaugeLv),
									  m_NewWeapon.CalcCombineExpGaugeValue(gaugeLv), val);

		m_SliderGauges[m_StartIndex].value = gaugeValue;

		m_CountSE++;
		if(m_CountSE % 2 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
		}

		// The label shows the remaining experience, so it counts downward as val rises.
		int currentNum = (int)Mathf.Lerp(m_OldExp, m_NewExp, val);
		m_LabelGaugeNum.text = currentNum.ToString("#,0");
	}

	/// <summary>
	/// ゲージ増加終了時
	/// </summary>
	private void CompleteGauge()
	{
		// NextGauge runs after any slot animation. It hides the finished gauge, shows the next one
		// from zero and starts another tween, or ends the sequence at the max level.
		System.Action NextGauge = () =>
		{
			// 経験値ゲージ
			if(m_StartIndex + 1 < m_NewWeapon.GetMaxCombineLv())
			{
				m_SliderGauges[m_StartIndex].gameObject.SetActive(false);
				m_StartIndex++;
				m_SliderGauges[m_StartIndex].gameObject.SetActive(true);
				m_SliderGauges[m_StartIndex].value = 0.0f;
				PlayAddExp();
			}
			else
			{
				CompleteAll();
			}
		};

		int nextLv = m_StartIndex+1;
		// With m_CompleteExp capped at the requirement, this holds only when the new experience
		// reaches the level just filled.
		if(m_CompleteExp >= m_NewWeapon.GetRequiredCombineExp(nextLv))
		{
			int slotCount = m_SkillDetailItems.Count;
			// Levels cycle through the slots. With 5 slots, level 7 gives index 1 and slot level
			// 2, so the second slot levels up instead of being released.
			int index = (nextLv-1) % slotCount;
			int slotLv = ((nextLv-1) / slotCount) + 1;
			PlaySlotOpen(index, slotLv, () =>
				{
					// @スロット全解放
					bool isAllOpen = nextLv == slotCount;
					if(isAllOpen)
					{
						PlaySlotFullOpen(NextGauge);
					}
					else
					{
						NextGauge();
					}
				});
		}
		else
		{
			CompleteAll();
		}
	}

	private void CompleteAll()
	{
		m_ObjButton.gameObject.SetActive(true);
		// Continue is offered only while the new weapon is not at the max combine level.
		m_ObjButtonContinue.gameObject.SetActive(!m_NewWeapon.IsMaxCombineLv());
	}

	/// <summary>
	/// 指定スロットのオープンアニメ再生
	/// </summary>
	private void PlaySlotOpen(int slotIndex, int slotLv, System.Action onComplete)
	{
		StartCoroutine(PlaySlotOpen_Impl(slotIndex, slotLv, onComplete));
	}

	private IEnumerator PlaySlotOpen_Impl(int slotIndex, int slotLv, System.Action onComplete)
	{
		// Earlier effects are removed first so the gauge and release effects of successive slots
		// do not stack.
		DestroyEffect();

		Singleton<SoundManager>.I.Play(SoundManager.SE.wep_combine_gauge, false, 0.0f);

		if(m_ObjGaugeEffect != null)
		{
			m_EffectGauge = Singleton<EffectManager>.I.Create(m_IntGaugeEffectId);
			if(m_EffectGauge != null)
			{
				Util.SetLayerInChildren(m_EffectGauge.transform, "SystemGUI");
				m_EffectGauge.Parent = m_ObjGaugeEffect.transform;
				m_EffectGauge.isDependScale = false;
				m_EffectGauge.LocalPosition = Vector3.zero;
				m_EffectGauge.LocalScale = Vector3.one;
			}
		}

		// Gives the gauge effect a moment to play before the slot animation starts.
		yield return new WaitForSeconds(0.5f);

		var slotObj = m_ObjSlotOpenAnim[slotIndex];
		slotObj.SetActive(true);
		var anim = slotObj.GetComponent<UISpriteAnimation>();
		// Resetting restarts the sprite animation, so the same slot object can play again at a
		// later slot level.
		anim.Reset();

		Singleton<SoundManager>.I.Play(SoundManager.SE.wep_combine_slot_open, false, 0.0f);

		while(anim != null && anim.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		slotObj.SetActive(false);

		var item = m_SkillDetailItems[slotIndex];
		var keyObj = item.GetKeyObject();
		if(keyObj != null)
		{
			m_EffectRelease = Singleton<EffectManager>.I.Create(m_IntReleaseEffectId, keyObj.transform);
			if(m_EffectRelease != null)
			{
				Util.SetLayerInChildren(m_EffectRelease.transform, "SystemGUI");
				m_EffectRelease.Parent = keyObj.transform;
				m_EffectRelease.isDependScale = false;
				m_EffectRelease.LocalPosition = Vector3.zero;
				m_EffectRelease.LocalScale = Vector3.one;
			}
		}

		yield return new WaitForSeconds(0.1f);

		// Slot level 1 means the slot was just opened, so the release animation plays. Higher
		// levels play the level-up animation. Both pass onComplete on to continue the chain.
		if(slotLv == 1)
		{
			item.PlayReleaseAnim(0.0f, onComplete);
		}
		else
		{
			item.PlayLevelUpAnim(slotLv, 0.0f, onComplete);
		}
	}

	/// <summary>
	/// 大幸運・幸運演出
	/// </summary>
	private void PlayGreatSuccess()
	{
		StartCoroutine(PlayGreatSuccess_Impl());
	}

	private IEnumerator PlayGreatSuccess_Impl()
	{
		string path = !m_IsGreatSuccess ? m_LogoSuccessPath : m_LogoGreatPath;
		m_ObjLogo.gameObject.SetActive(true);

		Singleton<SoundManager>.I.Play(!m_IsGreatSuccess ? SoundManager.SE.wep_combine_success : SoundManager.SE.wep_combine_great, false, 0.0f);

		// Loaded synchronously from the path requested in Setup, then placed above the center and
		// scaled up to match the UI space.
		m_RankLogoObj = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(path)) as GameObject;
		m_RankLogoObj.transform.parent = m_ObjLogo.transform;
		m_RankLogoObj.transform.localPosition = new Vector3(0.0f, 350.0f, 0.0f);
		m_RankLogoObj.transform.localScale = new Vector3(600, 600, 600);
		m_RankLogoObj.layer = LayerMask.NameToLayer("SystemGUI");

		var animation = m_RankLogoObj.GetComponent < Animation >();
		// Waits for the logo's own Animation to finish before showing the background and starting
		// the gauge.
		while(animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		m_SpriteBG.gameObject.SetActive(true);
		PlayAddExp();
	}

	/// <summary>
	/// スロット全解放演出
	/// </summary>
	private void PlaySlotFullOpen(System.Action onComplete)
	{
		StartCoroutine(PlaySlotFullOpen_Impl(onComplete));
	}

	private IEnumerator PlaySlotFullOpen_Impl(System.Action onComplete)
	{
		string path = m_LogoSlotFullPath;
		m_ObjLogo.gameObject.SetActive(true);

		Singleton<SoundManager>.I.Play(SoundManager.SE.wep_combine_full_slot, false, 0.0f);

		DestroyEffect();
		m_EffectSlotFull = Singleton<EffectManager>.I.Create(m_IntAllReleaseEffectId, m_ObjLogo.transform);
		if(m_EffectSlotFull != null)
		{
			Util.SetLayerInChildren(m_EffectSlotFull.transform, "SystemGUI");
			m_EffectSlotFull.Parent = m_ObjLogo.transform;
			m_EffectSlotFull.isDependPosition = false;
			m_EffectSlotFull.isDependScale = false;
			m_EffectSlotFull.LocalPosition = Vector3.zero;
			m_EffectSlotFull.LocalScale = Vector3.one;
		}

		if(m_RankLogoObj != null)
		{
			Destroy(m_RankLogoObj);
			m_RankLogoObj = null;
		}
		// The previous rank logo is replaced so only one logo sits under m_ObjLogo.
		m_RankLogoObj = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(path)) as GameObject;
		m_RankLogoObj.transform.parent = m_ObjLogo.transform;
		m_RankLogoObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		// Dividing by the UI root's scale cancels it. A root scale of 0.0025 gives a local scale
		// of 400.
		m_RankLogoObj.transform.localScale = Vector3.one * (1 / Singleton<UIManager>.I.UIRoot.transform.localScale.x);
		Util.SetLayerInChildren(m_RankLogoObj.transform, "SystemGUI");

		var animation = m_RankLogoObj.transform.GetComponentInChildren<Animation>();
		while(animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		// Returns to NextGauge in CompleteGauge, which continues with the next gauge or ends the
		// sequence.
		onComplete();
	}

	/// <summary>
	/// スキルの取得
	/// </summary>
	private void SetupSkills()
	{
		if(m_Skills == null)
			m_Skills = new List<UI_WeaponSkillDetail.Skill>();
		m_Skills.Clear();

		// Skills come from the new weapon, but the needed exp and slot level come from the old
		// one, so the rows first show the state before the upgrade and the slot animations bring
		// them forward.
		m_Skills.AddRange(UI_WeaponSkillDetail.Skill.CreateCustomSkills(m_NewWeapon, null));
		for(int i = 0, max = m_Skills.Count; i < max; ++i)
		{
			m_Skills[i].needExp = m_OldWeapon.GetNextRequiredCombineExp(i);
			m_Skills[i].CustomSlotLv = m_OldWeapon.Combine.GetSlotLv(i);
		}
	}
	public void OnButton(GameObject buttonObj)
	{
		
		// Buttons are told apart by GameObject name. Only "Button Continue" continues, and every
		// other name closes.
		switch(buttonObj.name)
		{
			case "Button Continue":	Continue(); break;
			default:				Close(); break;
		}
	}
}
