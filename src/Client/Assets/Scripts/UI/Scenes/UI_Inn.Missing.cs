using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宿屋（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class UI_Inn : UIController
{
	/// <summary> 立ち位置番号のキャラクター情報 </summary>
	public CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
	{
		return m_InnCharacterInfos.Find(o => o.m_PlacementIndex == placementIndex);
	}

	/// <summary> キャラクターを指定位置まで歩かせる（speedRate: 歩く速さの倍率）。移動中は iTween "walk" が動いている </summary>
	public void WalkCharacter(CharacterInfo info, Vector3 position, float speedRate = 1f)
	{
		if (info == null || info.m_CharacterParent == null)
		{
			return;
		}
		GameObject parent = info.m_CharacterParent;
		iTween.StopByName(parent, "walk");

		Vector3 dir = position - parent.transform.localPosition;
		dir.y = 0f;
		if (dir.sqrMagnitude < 0.0001f)
		{
			return;
		}
		if (info.m_Character != null)
		{
			info.m_Character.transform.rotation = Quaternion.LookRotation(dir);
			info.m_Character.PlayMotionWalk();
		}
		System.Action onArrive = () =>
		{
			if (info.m_Character != null)
			{
				info.m_Character.transform.rotation = Quaternion.LookRotation(Vector3.back);
				info.m_Character.PlayMotionIdle();
			}
		};
		iTween.MoveTo(parent, iTween.Hash(
			"name", "walk",
			"position", position,
			"islocal", true,
			"speed", m_TestCharacterWalkSpeed * speedRate,
			"easetype", iTween.EaseType.linear,
			"oncomplete", onArrive));
	}

	/// <summary>
	/// 編成ユニットのキャラクターを読み込んで立ち位置ごとに用意する（変わっていないキャラクターはそのまま）
	/// </summary>
	public void LoadAsyncCharacter(List<UnitModel.Param> units, System.Action onComplete)
	{
		// 立ち位置の数だけキャラクター情報を用意
		while (m_InnCharacterInfos.Count < CharacterInfo.CharaStandPosTable.Length)
		{
			CharacterInfo newInfo = new CharacterInfo();
			newInfo.m_PlacementIndex = m_InnCharacterInfos.Count;
			newInfo.m_CharacterParent = new GameObject("InnCharacter" + newInfo.m_PlacementIndex);
			newInfo.m_CharacterParent.transform.parent = m_PlaceInn.transform;
			newInfo.m_CharacterParent.transform.localPosition = CharacterInfo.PosTopCharaIn;
			m_InnCharacterInfos.Add(newInfo);
		}

		for (int i = 0; i < m_InnCharacterInfos.Count; i++)
		{
			CharacterInfo info = m_InnCharacterInfos[i];
			UnitModel.Param unit = (units != null && i < units.Count) ? units[i] : null;
			string model = (unit != null) ? CardModel.Param.GetModelPath(unit.Card.GetModelId(), CardModel.Param.JobStyleScene.Inn) : string.Empty;

			// ユニット・モデルが変わった、あるいはモーションの作り直しが必要ならキャラクターを破棄
			if (unit == null || info.m_Unit == null || info.m_Unit.ueId != unit.ueId || info.m_ModelPath != model || info.isMotionChanged)
			{
				if (info.m_Character != null)
				{
					Destroy(info.m_Character.gameObject);
					info.m_Character = null;
				}
				info.isMotionChanged = false;
			}
			info.m_Unit = unit;
			info.m_ModelPath = model;
		}

		m_LastHandUnitUeIds.Clear();
		if (units != null)
		{
			for (int i = 0; i < units.Count; i++)
			{
				m_LastHandUnitUeIds.Add(units[i] != null ? units[i].ueId : string.Empty);
			}
		}
		StartCoroutine(LoadAsyncCharacterImpl(onComplete));
	}

	private IEnumerator LoadAsyncCharacterImpl(System.Action onComplete)
	{
		List<UnitModel.Param> loadUnits = new List<UnitModel.Param>();
		foreach (CharacterInfo info in m_InnCharacterInfos)
		{
			if (info.m_Unit != null && info.m_Character == null)
			{
				loadUnits.Add(info.m_Unit);
			}
		}
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsForInn(loadUnits));

		foreach (CharacterInfo info in m_InnCharacterInfos)
		{
			if (info.m_Unit == null || info.m_Character != null)
			{
				continue;
			}
			Player chara = Singleton<CharacterManager>.I.PopInnCharacter(info.m_Unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
			if (chara == null)
			{
				continue;
			}
			chara.transform.parent = info.m_CharacterParent.transform;
			chara.transform.localPosition = Vector3.zero;
			chara.transform.localRotation = Quaternion.identity;
			chara.transform.localScale = Vector3.one;
			info.m_Character = chara;
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary> 先頭（立ち位置0）のキャラクターの武器を差し替える </summary>
	public void LoadCharacterWeapon(WeaponModel.Param weapon, System.Action onComplete = null)
	{
		CharacterInfo info = GetCharacterInfoByPlacementIndex(0);
		LoadCharacterWeapon(info != null ? info.m_Unit : null, weapon, onComplete);
	}

	/// <summary> ユニットのキャラクターの武器を、モデルを読み込んでから差し替える </summary>
	public void LoadCharacterWeapon(UnitModel.Param unit, WeaponModel.Param weapon, System.Action onComplete)
	{
		CharacterInfo info = (unit == null) ? null : m_InnCharacterInfos.Find(o => o.m_Unit != null && o.m_Unit.ueId == unit.ueId);
		if (info == null || info.m_Character == null || weapon == null)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		StartCoroutine(LoadCharacterWeaponImpl(info, weapon, onComplete));
	}

	private IEnumerator LoadCharacterWeaponImpl(CharacterInfo info, WeaponModel.Param weapon, System.Action onComplete)
	{
		if (0 < weapon.styleId)
		{
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadWeaponExtendData(weapon));
		}
		List<string> paths = new List<string>();
		paths.Add(WeaponModel.GetModelPath(weapon.appearanceId));
		if (weapon.WeaponType == Refer.WeaponType.DoubleSword)
		{
			paths.Add(WeaponModel.GetModelPath(weapon.appearanceId, true));
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));

		if (info.m_Character != null)
		{
			info.m_Character.SetupWeapon(weapon);
			// 武器が変わったので次の読み込みでモーションを作り直す
			info.isMotionChanged = true;
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary> 武器を外したユニットのキャラクターにデフォルト武器を持たせる </summary>
	public void SetDefaultWeaponInnCharacter(WeaponModel.Param weapon, UnitModel.Param unit)
	{
		if (unit == null || unit.Card == null)
		{
			return;
		}
		LoadCharacterWeapon(unit, WeaponModel.GetDefaultWeapon(unit.Card.WeaponType), null);
	}

	/// <summary> 立ち位置のキャラクターにエモーションをさせる（種類はランダム） </summary>
	public void CharacterEmotion(int placementIndex)
	{
		CharacterInfo info = GetCharacterInfoByPlacementIndex(placementIndex);
		if (info == null || info.m_Character == null)
		{
			return;
		}
		System.Array types = System.Enum.GetValues(typeof(Refer.EmotionType));
		info.m_Character.PlayEmotion((Refer.EmotionType)types.GetValue(Random.Range(0, types.Length)));
	}

	/// <summary> メニューのボタンを現在のステートに伝える </summary>
	public void OnButton(GameObject buttonObj)
	{
		if (m_StateContext != null && m_StateContext.State != null)
		{
			m_StateContext.State.OnButton(buttonObj);
		}
	}

	/// <summary> 全体の入力ブロック（OverAll）の有効・無効 </summary>
	public void SetOverAll(bool bEnable)
	{
		m_OverAll.SetActive(bEnable);
	}

	/// <summary> 背景ブラー・背景アルファの変化設定 </summary>
	public class BlurConfig
	{
		public float time;
		public float valueFrom;
		public float valueTo;
		public float blurSpread = 1.0f;
		public bool doChangeAlpha;
	}

	/// <summary> ブラーの強さ（と背景スプライトのアルファ）を valueFrom から valueTo へ time 秒で変える。0 で終わればブラーを外す </summary>
	public IEnumerator ExecuteBlurAndAlpha(BlurEffect blur, BlurConfig config)
	{
		float elapsed = 0f;
		while (elapsed < config.time)
		{
			ApplyBlurAndAlpha(blur, config, Mathf.Lerp(config.valueFrom, config.valueTo, elapsed / config.time));
			elapsed += Time.deltaTime;
			yield return null;
		}
		ApplyBlurAndAlpha(blur, config, config.valueTo);
		if (blur != null && config.valueTo <= 0f)
		{
			Destroy(blur);
		}
	}

	private void ApplyBlurAndAlpha(BlurEffect blur, BlurConfig config, float value)
	{
		if (blur != null)
		{
			blur.blurSpread = config.blurSpread * value;
		}
		if (config.doChangeAlpha && m_InnSpriteBG != null)
		{
			m_InnSpriteBG.alpha = m_InnSpriteBGAlpha * value;
		}
	}

	/// <summary> 育成ツリーを開く（キャラクター指定） </summary>
	public void ShowEnhanceTree(Player chara, UnitModel.Param unit, System.Action onClose)
	{
		if (m_UnitEnhanceTree != null)
		{
			Destroy(m_UnitEnhanceTree.gameObject);
			m_UnitEnhanceTree = null;
		}
		m_UnitEnhanceTree = UI_UnitEnhanceTree.Create(transform.parent);
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_UnitEnhanceTree.m_OnClose = () =>
		{
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			if (m_UnitEnhanceTree != null)
			{
				Destroy(m_UnitEnhanceTree.gameObject);
				m_UnitEnhanceTree = null;
			}
			if (onClose != null)
			{
				onClose();
			}
		};
		m_UnitEnhanceTree.Open(chara, unit);
	}

	/// <summary> 育成ツリーを開く（ソウルボード用キャラクターを読み込んで作る） </summary>
	public void ShowEnhanceTree(UnitModel.Param unit, System.Action onClose)
	{
		StartCoroutine(ShowEnhanceTreeImpl(unit, onClose));
	}

	private IEnumerator ShowEnhanceTreeImpl(UnitModel.Param unit, System.Action onClose)
	{
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForSoulBoard(unit));

		Player chara = Singleton<CharacterManager>.I.PopSoulBoardPlayer(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
		chara.transform.parent = transform;
		chara.transform.localScale = Vector3.one;
		chara.transform.localPosition = Vector3.zero;
		chara.transform.localRotation = Quaternion.identity;

		ShowEnhanceTree(chara, unit, () =>
		{
			Destroy(chara.gameObject);
			if (onClose != null)
			{
				onClose();
			}
		});
	}

	public partial class State_InnTop : State_Base
	{
		/// <summary> 簡易会話 </summary>
		private UI_SimpleTalk m_SimpleTalk;

		/// <summary> チュートリアルの指（1つ／複数） </summary>
		private GameObject m_TutorialFinger;
		private List<GameObject> m_TutorialFingers = new List<GameObject>();
	}
}
