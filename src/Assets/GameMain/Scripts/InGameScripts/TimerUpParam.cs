using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 時限アップパラメータ.
/// </summary>
public class TimerUpParam {
	/// <summary>
	/// パラメータ.
	/// </summary>
	public class Param : AttackHitParam.AttackHitUpRateParam {
		/// <summary>
		/// イベントタイプ.
		/// </summary>
		public int m_eventType;

		/// <summary>
		/// 個別データ.
		/// </summary>
		public object m_privateData;

		/// <summary>
		/// タイマーの値を格納する.
		/// </summary>
		/// <typeparam name="T">型.</typeparam>
		public class Value<T> {
			/// <summary>
			/// 現在値.
			/// </summary>
			public T current;
			/// <summary>
			/// 基準値.
			/// </summary>
			public T end;

			/// <summary>
			/// 値の設定.
			/// </summary>
			/// <param name="v">値.</param>
			public void Set(Value<T> v) {
				current = v.current;
				end = v.end;
			}
		}

		/// <summary>
		/// タイマー.
		/// </summary>
		public Value<float> m_timer = new Value<float>();

		/// <summary>
		/// カウント.
		/// </summary>
		public Value<int> m_limit = new Value<int>();

		/// <summary>
		/// 値のコピー.
		/// </summary>
		/// <param name="param">値.</param>
		public void CopyFrom(Param param) {
			m_timer.Set(param.m_timer);
			m_limit.Set(param.m_limit);
			m_privateData = param.m_privateData;
		}
	}

	/// <summary>
	/// パラメータ.
	/// </summary>
	private Param m_totalParams = new Param();

	/// <summary>
	/// 時限アップコンテナ.
	/// </summary>
	private List<Param> m_params = new List<Param>(0);

	// static

	/// <summary>
	/// イベントリスナー.
	/// </summary>
	private static EventListener[] m_eventListeners = {
		new EventListener(),								// 0 デフォルト処理.
		new EventListenerCharacterChanging(),				// 1 変身用.
	};

	/// <summary>
	/// エフェクトIDを手に入れる.
	/// </summary>
	/// <returns>エフェクトID.</returns>
	/// <param name="ps">スキル.</param>
	public static List<int> GetEffectIds(PassiveSkill ps) {
		// SubCategory indexes m_eventListeners directly, so only 0 and 1 are valid. Any other
		// value throws IndexOutOfRangeException.
		return m_eventListeners[ps.SubCategory].GetEffectIds(ps);
	}

	/// <summary>
	/// SE名を手に入れる.
	/// </summary>
	/// <returns>SE名.</returns>
	/// <param name="ps">スキル.</param>
	public static List<string> GetSeNames(PassiveSkill ps) {
		return m_eventListeners[ps.SubCategory].GetSeNames(ps);
	}

	/// <summary>
	/// 時限アップパラメータの追加.
	/// </summary>
	/// <param name="chara">キャラクター.</param>
	/// <param name="ps">パッシブスキル情報.</param>
	/// <param name="param">追加パラメータ.</param>
	public void AddTimerUpParam(Character chara, PassiveSkill ps, Param param) {
		m_params.Add(param);
		// m_eventType must be 0 or 1 to index m_eventListeners.
		m_eventListeners[param.m_eventType].OnAddParam(chara, ps, param);
	}

	/// <summary>
	/// タイマーをリセットする.
	/// <param name="chara">キャラクター.</param>
	/// </summary>
	public void ResetTimer(Character chara) {
		// The totals are dropped first because every count restarts at 0. Each listener then sees
		// a new limit of 0, which removes the final-stage effect.
		m_totalParams.Clear();
		foreach (Param param in m_params) {
			Param oldParam = new Param();
			oldParam.CopyFrom(param);
			param.m_timer.current = 0.0f;
			param.m_limit.current = 0;
			m_eventListeners[param.m_eventType].OnUpdateParam(chara, param, oldParam);
		}
	}

	/// <summary>
	/// タイマーを更新する.
	/// <param name="chara">キャラクター.</param>
	/// </summary>
	public void UpdateTimer(Character chara) {
		// No progress while paused or outside the Playing stage state.
		if(Singleton<InGameManager>.I.IsDuringPause) return;
		if(Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing) return;
		for(int i = 0, count = m_params.Count; i < count; ++i) {
			Param param = m_params[i];
			// Each param can level up at most m_limit.end times. After that it neither ticks nor
			// adds to the totals.
			if(param.m_limit.current >= param.m_limit.end) continue;
			if(!m_eventListeners[param.m_eventType].ConditionToTimer(chara, param)) continue;
			// The timer advances only while the listener allows it. Once it reaches the end value,
			// the level-up is applied and the excess carries over at 156. For example, with an end
			// of 10 and a current of 10.3, the next cycle starts at 0.3.
			if((param.m_timer.current += Singleton<TimeManager>.I.DeltaTime3D) < param.m_timer.end) continue;
			if(!m_eventListeners[param.m_eventType].ConditionToParamUp(chara, param)) continue;
			// Totals only ever grow here. Three level-ups of a 0.1 attack rate give 0.3, and only
			// ResetTimer clears them.
			m_totalParams.m_atkUpRate += param.m_atkUpRate;
			m_totalParams.m_actionSkillUpRate += param.m_actionSkillUpRate;
			m_totalParams.m_moveSpeedUpRate += param.m_moveSpeedUpRate;
			m_totalParams.m_atkSpeedUpRate += param.m_atkSpeedUpRate;
			m_totalParams.m_defUpRate += param.m_defUpRate;
			m_totalParams.m_hitUpRate += param.m_hitUpRate;
			m_totalParams.m_damageCutUpRate += param.m_damageCutUpRate;
			m_totalParams.m_attackDamageUpRate += param.m_attackDamageUpRate;
			// The snapshot is taken before limit and timer change, so the listener can compare the
			// old and new counts. CopyFrom copies only timer, limit and private data, so the rate
			// fields and event type in oldParam stay at their defaults.
			Param oldParam = new Param();
			oldParam.CopyFrom(param);
			param.m_limit.current += 1;
			param.m_timer.current -= param.m_timer.end;
			m_eventListeners[param.m_eventType].OnUpdateParam(chara, param, oldParam);
		}
	}

	/// <summary>
	/// パッシブスキルによるパラメータ.
	/// <param name="atkRate">攻撃力.</param>
	/// <param name="defRate">防御力.</param>
	/// <param name="hitRate">命中.</param>
	/// <param name="moveSpdRate">移動速度.</param>
	/// <param name="atkSpdRate">攻撃速度.</param>
	/// <param name="tmpActionBuffRate">スロット発動速度.</param>
	/// <param name="tmpAttackBuffRate">与えるダメージ.</param>
	/// <param name="cutRate">被ダメージ.</param>
	/// </summary>
	public void CalcParameter(
		ref float atkRate,
		ref float defRate,
		ref float hitRate,
		ref float moveSpdRate,
		ref float atkSpdRate,
		ref float tmpActionBuffRate,
		ref float tmpAttackBuffRate,
		ref float cutRate
	) {
		atkRate += m_totalParams.m_atkUpRate;
		tmpActionBuffRate += m_totalParams.m_actionSkillUpRate;
		moveSpdRate += m_totalParams.m_moveSpeedUpRate;
		atkSpdRate += m_totalParams.m_atkSpeedUpRate;
		defRate += m_totalParams.m_defUpRate;
		hitRate += m_totalParams.m_hitUpRate;
		tmpAttackBuffRate += m_totalParams.m_attackDamageUpRate;
		cutRate += m_totalParams.m_damageCutUpRate;
	}
}

/// <summary>
/// イベント処理リスナー.
/// </summary>
class EventListener {
	public EventListener() {}
	/// <summary>
	/// 時限アップパラメータ追加時に行われる.
	/// </summary>
	/// <param name="chara">キャラクター.</param>
	/// <param name="ps">スキル.</param>
	/// <param name="param">追加パラメータ.</param>
	public virtual void OnAddParam(Character chara, PassiveSkill ps, TimerUpParam.Param param) {}

	/// <summary>
	/// 時限アップパラメータ更新時に行われる.
	/// </summary>
	/// <param name="chara">キャラクター.</param>
	/// <param name="param">パラメータ.</param>
	/// <param name="oldParam">更新前パラメータ.</param>
	public virtual void OnUpdateParam(Character chara, TimerUpParam.Param param, TimerUpParam.Param oldParam) {}

	/// <summary>
	/// タイマー更新時の条件分岐.
	/// </summary>
	/// <returns>タイマー更新.(true:更新する)</returns>
	/// <param name="chara">キャラクター.</param>
	/// <param name="param">パラメータ.</param>
	public virtual bool ConditionToTimer(Character chara, TimerUpParam.Param param) { return true; }

	/// <summary>
	/// パラメータ更新時の条件分岐.
	/// </summary>
	/// <returns>パラメータ更新.(true:更新する)</returns>
	/// <param name="chara">キャラクター.</param>
	/// <param name="param">パラメータ.</param>
	public virtual bool ConditionToParamUp(Character chara, TimerUpParam.Param param) { return true; }

	/// <summary>
	/// エフェクトIDを手に入れる.
	/// </summary>
	/// <returns>エフェクトID.</returns>
	/// <param name="ps">スキル.</param>
	public virtual List<int> GetEffectIds(PassiveSkill ps) { return new List<int>(0); }

	/// <summary>
	/// SE名を手に入れる.
	/// </summary>
	/// <returns>SE名.</returns>
	/// <param name="ps">スキル.</param>
	public virtual List<string> GetSeNames(PassiveSkill ps) { return new List<string>(0); }
}

/// <summary>
/// イベント処理リスナー : 変身.
/// </summary>
class EventListenerCharacterChanging : EventListener {

	/// <summary>
	/// 変身用データ.
	/// </summary>
	private class PrivateData {
		/// <summary>
		/// エフェクトキャッシュ.
		/// </summary>
		public EffectController m_effectCache;
		/// <summary>
		/// エフェクトID.
		/// </summary>
		public int[] m_effectIds = { -1, -1 };
		/// <summary>
		/// SE名ID.
		/// </summary>
		public int[] m_seIds = { -1, -1 };
		/// <summary>
		/// 武器レベル.
		/// </summary>
		public int[] m_weaponLevels = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
		/// <summary>
		/// 現在武器レベル.
		/// </summary>
		public int m_weaponLevel = -1;
	}

	public EventListenerCharacterChanging() {}

	/// <summary>
	/// 時限アップパラメータ追加時に行われる.
	/// </summary>
	/// <param name="chara">キャラクター.</param>
	/// <param name="ps">スキル.</param>
	/// <param name="param">追加パラメータ.</param>
	public override void OnAddParam(Character chara, PassiveSkill ps, TimerUpParam.Param param) {
		// The cast throws InvalidCastException for a character that is not a Player.
		Player player = (Player) chara;
		PrivateData data = new PrivateData();
		// Each added param registers its own handlers bound to its own PrivateData instance.
		player.OnChangeSubWeaponType += (player2, weaponNo, weaponLevel) => {
			OnChangeSubWeaponType(player2, weaponNo, weaponLevel, data);
		};
		Singleton<InGameManager>.I.OnCompleteMission += () => {
			StopParamUpEffect(chara, param, param, data);
		};
		param.m_privateData = data;
		ParseAddInfo(ps.AddInfo1, data.m_effectIds, data.m_seIds, data.m_weaponLevels);
	}

	/// <summary>
	/// 時限アップパラメータ更新時に行われる.
	/// </summary>
	/// <param name="chara">キャラクター.</param>
	/// <param name="param">パラメータ.</param>
	/// <param name="oldParam">更新前パラメータ.</param>
	public override void OnUpdateParam(Character chara, TimerUpParam.Param param, TimerUpParam.Param oldParam) {
		Player player = (Player) chara;
		PrivateData data = (PrivateData) param.m_privateData;
		// A rise in the count plays the level-up effect and SE. A count of 0 means a reset.
		if(param.m_limit.current > oldParam.m_limit.current) {
			PlayParamUpEffect(chara, param, oldParam, data);
			PlayParamUpSe(chara, param, oldParam, data);
		}
		if(param.m_limit.current == 0) {
			StopParamUpEffect(chara, param, oldParam, data);
		}
		// The weapon level table is indexed by the level-up count. A value of -1 there leaves the
		// current form unchanged.
		if(data.m_weaponLevels.Within(param.m_limit.current) && data.m_weaponLevels[param.m_limit.current] > -1) {
			data.m_weaponLevel = data.m_weaponLevels[param.m_limit.current];
			player.SetVisibleMetamorphose(data.m_weaponLevel);
		}
	}

	/// <summary>
	/// タイマー更新時の条件分岐.
	/// </summary>
	/// <returns>タイマー更新.(true:更新する)</returns>
	/// <param name="chara">キャラクター.</param>
	/// <param name="param">パラメータ.</param>
	public override bool ConditionToTimer(Character chara, TimerUpParam.Param param) {
		// The implicit bool check on chara makes a null character stop the timer.
		return chara && chara.IsChangingChanger();
	}

	/// <summary>
	/// パラメータ更新時の条件分岐.
	/// </summary>
	/// <returns>パラメータ更新.(true:更新する)</returns>
	/// <param name="chara">キャラクター.</param>
	/// <param name="param">パラメータ.</param>
	public override bool ConditionToParamUp(Character chara, TimerUpParam.Param param) {
		// Parameters rise only when the timer condition still holds and the character is idle,
		// moving, rolling or in an action, and not during an action skill.
		if(false == ConditionToTimer(chara, param)) return false;
		if(chara.StateContext.CurrentState == null) return false;
		Character.StateID stateId = (Character.StateID) chara.StateContext.CurrentState.GetID();
		if(!stateId.In(
			Character.StateID.Idle,
			Character.StateID.Move,
			Character.StateID.Rolling,
			Character.StateID.Action
		)) return false;
		if(chara.IsDuringActionSkill()) return false;
		return true;
	}

	/// <summary>
	/// エフェクトIDを手に入れる.
	/// </summary>
	/// <returns>エフェクトID.</returns>
	/// <param name="ps">スキル.</param>
	public override List<int> GetEffectIds(PassiveSkill ps) {
		// Only the effect section is parsed, and -1 slots are left out of the result.
		int[] effectIds = { -1, -1 };
		List<int> listEffectIds = new List<int>(effectIds.Size());
		ParseAddInfo(ps.AddInfo1, effectIds, null, null);
		for(int i = 0, count = effectIds.Size(); i < count; ++i) {
			if(effectIds[i] > -1) {
				listEffectIds.Add(effectIds[i]);
			}
		}
		return listEffectIds;
	}

	/// <summary>
	/// SE名を手に入れる.
	/// </summary>
	/// <returns>SE名.</returns>
	/// <param name="ps">スキル.</param>
	public override List<string> GetSeNames(PassiveSkill ps) {
		// Only the SE section is parsed, and -1 slots are left out of the result.
		int[] seIds = { -1, -1 };
		List<string> listSeNames = new List<string>(seIds.Size());
		ParseAddInfo(ps.AddInfo1, null, seIds, null);
		for(int i = 0, count = seIds.Size(); i < count; ++i) {
			if(seIds[i] > -1) {
				listSeNames.Add(GetSeName(seIds[i]));
			}
		}
		return listSeNames;
	}

	/// <summary>
	/// 追加情報.
	/// </summary>
	/// <param name="addInfo">追加情報.(文字列)</param>
	/// <param name="effectIds">エフェクトID.</param>
	/// <param name="seIds">SE名.</param>
	/// <param name="weaponLevels">武器レベル.</param>
	private static void ParseAddInfo(
		string addInfo,
		int[] effectIds,
		int[] seIds,
		int[] weaponLevels
	) {
		try{
			// The format is "effects|ses|weapons", each section a comma list. For example,
			// "10,11|3,4|-1,2" gives effect IDs {10,11}, SE IDs {3,4} and weapon levels
			// {-1,2,-1,...}. Missing sections or items keep their existing values.
			string[] keyValues = addInfo.Split('|');
			int size = keyValues.Size();
			int index = 0;
			if(effectIds != null && index < size) {
				string[] effects = keyValues[index].Split(',');
				for(int i = Mathf.Min(effectIds.Size(), effects.Size()), j = 0; j < i; ++j) {
					// A token that fails to parse is written as 0, not -1.
					int.TryParse(effects[j], out effectIds[j]);
				}
			}
			++index;
			if(seIds != null && index < size) {
				string[] ses = keyValues[index].Split(',');
				for(int i = Mathf.Min(seIds.Size(), ses.Size()), j = 0; j < i; ++j) {
					int.TryParse(ses[j], out seIds[j]);
				}
			}
			++index;
			if(weaponLevels != null && index < size) {
				string[] weapons = keyValues[index].Split(',');
				// This loop is bounded by the token count, not the array size. An 11th token
				// throws, and the catch ends parsing with the earlier entries kept.
				for(int i = 0, j =  weapons.Size(); i < j; ++i) {
					weaponLevels[i] = -1;
					int.TryParse(weapons[i], out weaponLevels[i]);
				}
			}
		}catch(System.Exception) {}
	}

	/// <summary>
	/// SE名.
	/// </summary>
	/// <returns>SE名.</returns>
	/// <param name="seId">SEインデックス.</param>
	private static string GetSeName(int seId) {
		return SoundManager.GetSeName(seId);
	}

	/// <summary>
	/// コールバック : サブ武器を切り替えた.
	/// </summary>
	/// <param name="player">プレイヤー.</param>
	/// <param name="weaponNo">武器番号.</param>
	/// <param name="weaponLevel">武器レベル.</param>
	/// <param name="data">プライベートデータ.</param>
	private static void OnChangeSubWeaponType(Player player, int weaponNo, int weaponLevel, PrivateData data) {
		// After a sub-weapon switch, the current transformation is reapplied, but only for
		// weaponNo above 0.
		if(weaponNo > 0 && data.m_weaponLevels.Within(data.m_weaponLevel)) {
			player.SetVisibleMetamorphose(data.m_weaponLevel);
		}
	}

	/// <summary>
	/// 再生 : パラメータアップエフェクト.
	/// </summary>
	/// <param name="chara">キャラクター.</param>
	/// <param name="param">時限パラメータ.</param>
	/// <param name="oldParam">更新前時限パラメータ.</param>
	/// <param name="data">プライベートデータ.</param>
	private static void PlayParamUpEffect(Character chara, TimerUpParam.Param param, TimerUpParam.Param oldParam, PrivateData data) {
		int effectIndex = 0;
		bool isPastSelf = false;
		// Effects are skipped in low multi mode, but the SE still plays.
		if(Singleton<InGameManager>.I.IsLowMultiMode(chara)) return;
		// Slot 0 is used for an intermediate level-up and slot 1 when the count reaches its end.
		if(param.m_limit.current < param.m_limit.end && param.m_timer.current >= param.m_timer.end) return;
		if(param.m_limit.current == param.m_limit.end) {
			effectIndex = 1;
			isPastSelf = true;
		}
		if(data.m_effectIds[effectIndex] > -1) {
			if(isPastSelf) {
				// Any cached final effect is removed first so only one persists.
				StopParamUpEffect(chara, param, oldParam, data);
			}
			EffectController effect = Singleton<EffectManager>.I.Create(data.m_effectIds[effectIndex], chara.myTransform);
			if(effect != null) {
				effect.Parent = chara.myTransform;
				effect.LocalPosition = Vector3.zero;
				effect.LocalScale = Vector3.one;
				effect.isDependRotation = false;
				// The final-stage effect does not auto-destroy. It is cached so StopParamUpEffect
				// can remove it on reset or mission completion.
				effect.IsAutoDestroy = !isPastSelf;
			}
			if(isPastSelf) {
				data.m_effectCache = effect;
			}
		}
	}

	/// <summary>
	/// 停止 : パラメータアップエフェクト.
	/// </summary>
	/// <param name="chara">キャラクター.</param>
	/// <param name="param">時限パラメータ.</param>
	/// <param name="oldParam">更新前時限パラメータ.</param>
	/// <param name="data">プライベートデータ.</param>
	private static void StopParamUpEffect(Character chara, TimerUpParam.Param param, TimerUpParam.Param oldParam, PrivateData data) {
		// The cache may be null when no final effect was created.
		Singleton<EffectManager>.I.Destroy(data.m_effectCache, true);
		data.m_effectCache = null;
	}

	/// <summary>
	/// 再生 : パラメータアップSE.
	/// </summary>
	/// <param name="chara">キャラクター.</param>
	/// <param name="param">時限パラメータ.</param>
	/// <param name="oldParam">更新前時限パラメータ.</param>
	/// <param name="data">プライベートデータ.</param>
	private static void PlayParamUpSe(Character chara, TimerUpParam.Param param, TimerUpParam.Param oldParam, PrivateData data) {
		int effectIndex = 0;
		if(param.m_limit.current < param.m_limit.end && param.m_timer.current >= param.m_timer.end) return;
		if(param.m_limit.current == param.m_limit.end) {
			effectIndex = 1;
		}
		if(data.m_seIds[effectIndex] > -1) {
			Singleton<SoundManager>.I.PlaySplitSE(GetSeName(data.m_seIds[effectIndex]), false, 0.0f, false, false, -1f);
		}
	}
}
