/// <summary>
/// モンスター観察手帳の情報管理
/// </summary>
public class MonsterAdvice
{
	public const string	MONSTER_ADVICE_POP_SE		= "dl_monster_advice_pop";


	public enum ConditionCategory
	{
		ResistType		= 1,     //属性耐性
		ResistElement	= 2,     //ダメージ軽減
		AbsorptElement	= 3,     //属性吸収
		MonsterNoDamage = 4,     //ダメージ無効
		PlayerHurtByMonsterSkill  = 20,     //モンスター特殊攻撃
		MonsterAiStates = 30,    //ステート変化
	}
	// モンスター: 前回アイコンを表示した時刻
	public float				iconShowLastTime;

	public const float			MONSTER_ADVICE_ICON_SHOW_TIME	= 10;	// モンスターアイコンを表示する時間(秒)
	public const float			MONSTER_ADVICE_RECAST_SHOW_TIME	= 40;	// モンスターアイコンを再表示するまでの時間(秒)


	public QuestGenerateModel.MonsterAdviceParam monsterAdviceInfo{get; private set;}	// モンスターアドバイス情報


	/// <summary>
	/// 表示頻度の取得
	/// </summary>
	public int GetShowFrequencyLevel()
	{
		// CO-OP中は表示しない
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop == true)
		{
			// During co-op this returns -1, the same value an unrecognised slider setting
			// produces.
			return -1;
		}

		int showFrequencyLevel = -1;
		float sliderValue = Singleton<GlobalDataManager>.I.m_Config.sliderMonsterAdviceFrequency;

		// Only the exact slider values 0.5 and 1.0 map to a level, with 0.5 giving 1 and 1.0
		// giving 0; any other value, 0 included, leaves -1.
		if (sliderValue == 0.5f)
		{
			showFrequencyLevel = 1;
		}
		else if (sliderValue == 1.0f)
		{
			showFrequencyLevel = 0;
		}

		return showFrequencyLevel;
	}


	/// <summary>
	/// モンスターアドバイス情報の再生
	/// </summary>
	public bool SetMonsterAdvice(QuestGenerateModel.MonsterAdviceParam _monsterAdviceInfo)
	{
		// New advice is accepted only while none is held, so the first one stays until Reset
		// clears it. Its arrival time is stored for the icon timing, and true reports that it was
		// stored.
		if (IsShowReady() == false)
		{
			this.iconShowLastTime = UnityEngine.Time.time;
			this.monsterAdviceInfo = _monsterAdviceInfo;
			return true;
		}

		return false;
	}


	/// <summary>
	/// モンスターアドバイス情報有効判定
	/// </summary>
	public bool IsShowReady()
	{
		// Ready simply means advice info is held, so this is true from a successful
		// SetMonsterAdvice until Reset.
		return (this.monsterAdviceInfo != null) ? true : false;
	}


	/// <summary>
	/// モンスターアドバイス情報の解放
	/// </summary>
	public void Reset()
	{
		this.monsterAdviceInfo = null;
	}
}
