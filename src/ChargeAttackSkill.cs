using UnityEngine;

/// <summary>
/// 溜め攻撃スキル. 溜めた時間で段階が上がり（段階ごとにエフェクト）、放つ時は段階に応じたエフェクトを出す.
/// Setup の引数: [0] 段階の数, [1] 1段階の溜め時間(秒), [2] 1段階ごとに使うSP, [3] 段階のエフェクトID（先頭. 段階ごとに+1）
/// Attack の引数: [0] 放つエフェクトID（先頭. 段階ごとに+1）
/// </summary>
public class ChargeAttackSkill
{
	private Player owner;
	private int levelNum = 1;
	private float levelTime = 1f;
	private int spPerLevel = 0;
	private int levelEffectId = -1;

	private float timer;
	private int level;
	private bool isCharging;

	/// <summary>いまの段階（0から）</summary>
	public int Level { get { return level; } }

	public void Setup(object[] args, Player owner)
	{
		this.owner = owner;
		levelNum = Mathf.Max(1, GetInt(args, 0, 1));
		levelTime = Mathf.Max(0.01f, GetFloat(args, 1, 1f));
		spPerLevel = GetInt(args, 2, 0);
		levelEffectId = GetInt(args, 3, -1);
		timer = 0f;
		level = 0;
		isCharging = true;
	}

	/// <summary>溜め中なら時間を進めて段階を上げる</summary>
	public void Update()
	{
		if (!isCharging || owner == null) {
			return;
		}
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		int next = Mathf.Min(levelNum - 1, (int)(timer / levelTime));
		while (level < next) {
			level++;
			CreateEffect(levelEffectId, level - 1);
		}
	}

	/// <summary>溜めた段階で放つ</summary>
	public void Attack(object[] args)
	{
		isCharging = false;
		CreateEffect(GetInt(args, 0, -1), level);
	}

	/// <summary>溜めた段階の分のSPを使う</summary>
	public void DecreaseSp()
	{
		int sp = spPerLevel * (level + 1);
		if (sp > 0 && owner != null) {
			owner.SpDamage(new SpDamageData(sp, false));
		}
	}

	public void Reset()
	{
		isCharging = false;
		timer = 0f;
		level = 0;
	}

	private void CreateEffect(int baseId, int offset)
	{
		if (baseId <= 0 || owner == null || !Singleton<EffectManager>.IsValid()) {
			return;
		}
		Singleton<EffectManager>.I.Create(baseId + offset, owner.myTransform);
	}

	private static int GetInt(object[] args, int index, int defaultValue)
	{
		if (args == null || args.Length <= index || args[index] == null) {
			return defaultValue;
		}
		return System.Convert.ToInt32(args[index]);
	}

	private static float GetFloat(object[] args, int index, float defaultValue)
	{
		if (args == null || args.Length <= index || args[index] == null) {
			return defaultValue;
		}
		return System.Convert.ToSingle(args[index]);
	}
}
