/*
 * Breakable pot that periodically applies a status-only attack to every living player or every
 * enemy, chosen by the target of the first hit entry in its attack data. SetupQuestData loads the
 * attack, picks the target side, parses interval, effectTime and effectId from the variable
 * string, then creates the looping effect and sets the coop role. Update accumulates scaled delta
 * time and, once interval seconds have passed, hits each target directly through BeHurt. The round
 * effect is created on enable and setup, and destroyed on disable, death and destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnchantPotObject : BreakableObjectBase
{
	public enum TargetType
	{
		Player,
		Enemy,
	}
	public const int defEffectId = 6868;
	private int atkId = -1;
	/// <summary>
	/// Seconds accumulated since the last pulse; reset to 0 on each pulse.
	/// </summary>
	private float checkTime;
	private TargetType targetType;
	private AttackTable.Data attackData;
	private EffectController roundEffect = null;
	private List<Character> targets = null;
	public int effectId = 0;
	/// <summary>
	/// The defaults match the fallbacks in SetupParamater.
	/// </summary>
	private float interval = 5.1f;
	private int effectTime = 5;
	/// <summary>
	/// Parsed float values keyed by variable name. A repeated key keeps the last value.
	/// </summary>
	private Hashtable buffParamHash = new Hashtable();

	private const float collisionLifeTime = 1.0f;

	public override void PlayBreakEffect()
	{
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.statue);
	}

	protected override void Start()
	{
		base.Start();
	}

	public override void BeHurt(AttackCollision ac)
	{
		//非アクティブ状態でも破れてしまうのを防止
		if(this.gameObject.activeInHierarchy == false) {
			return;
		}
		base.BeHurt(ac);
	}

	private void CreateRoundEffect()
	{
		if (effectId > 0) {
			roundEffect = Singleton<EffectManager>.I.Create(effectId, myTransform);
		}

		if (roundEffect != null) {
			roundEffect.Parent = myTransform;
		}
		
		// In coop the room owner becomes ORIGINAL and the others MIRROR. Outside coop CoopMode is
		// left unchanged.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		
		if(isCoop) {
			if(Singleton<CoopManager>.I.IsRoomOwner()) {
				CoopMode = CoopModeType.ORIGINAL;
			}
			else{
				CoopMode = CoopModeType.MIRROR;
			}
		}
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		var objData = baseData as InGameManager.PlacementObject;
		// Any early return here skips SetupParamater and CreateRoundEffect, leaving the default
		// interval, effectTime and target side.
		if (objData == null) return;
		if (objData.generateData == null) return;
		atkId = objData.generateData.atkId;
		if (AttackTable.Datas.ContainsKey(atkId) == false) return;
		attackData = AttackTable.Datas[atkId];
		if (attackData.hitDatas[0] == null) return;

		// Any target other than Enemy is treated as Player.
		if (attackData.hitDatas[0].target == (int)AttackTable.TargetType.Enemy) {
			targetType = TargetType.Enemy;
		} else {
			targetType = TargetType.Player;
		}
		SetupParamater(objData.generateData);

		CreateRoundEffect();
	}

	protected override void Update()
	{
		base.Update();

		// Mirror clients skip enemy-targeting pots, so only the original applies that status;
		// player-targeting pots pulse on every client.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && targetType == TargetType.Enemy && CoopMode == CoopModeType.MIRROR) {
			return;
		}

		checkTime += Singleton<TimeManager>.I.DeltaTime3D;
		// With interval 5.1, a pulse fires on the first frame at or past 5.1 s. Resetting to 0
		// drops the overshoot.
		if (checkTime < interval) {
			return;
		}
		checkTime = 0;

		targets = GetTargetCharacters();
		var count = targets.Count;
		for (var i = 0; i < count; i++) {
			if (targets[i] == null) continue;
			if (targets[i].IsDead()) {
				continue;
			}
			// Enemies only need to be alive; players must also be active in the hierarchy and not
			// on an enemy team.
			if (targetType != TargetType.Player ||
				(targets[i].gameObject != null &&
				targets[i].gameObject.activeInHierarchy &&
				!InGameDefines.IsEnemyTeam(targets[i].TeamID)) ) {
				CreateAttackCollision(targets[i]);
			}
		}
	}

	private List<Character> GetTargetCharacters()
	{
		if (targetType == TargetType.Enemy) {
			return Singleton<CharacterManager>.I.GetEnemies();
		}
		return Singleton<CharacterManager>.I.GetPlayers();
	}

	void CreateAttackCollision(Character chara)
	{
		if (attackData == null) return;

		// 攻撃に当たった時の振る舞いで指定してある攻撃データに基づいてコリジョンを生成
		var baseStatVal2 = attackData.hitDatas[0].statVal2;
		// The shared attack-table entry's statVal2 is swapped for effectTime while the collision
		// is built and applied, then restored, so the entry is unchanged afterwards.
		attackData.hitDatas[0].statVal2 = effectTime;
		// A zero-size status-only box is placed on the target and applied directly through BeHurt.
		var ac = AttackCollision.CreateAttackBoxCollision(this, chara.gameObject, attackData, 0, Vector3.zero, Vector3.zero, string.Empty, 1f);
		ac.attack.IsSurehit = true;
		ac.attack.IsStatusOnly = true;
		chara.BeHurt(gameObject, ac);
		attackData.hitDatas[0].statVal2 = baseStatVal2;
	}

	public override void Death()
	{
		base.Death();
		// エフェクト削除
		if (roundEffect != null) {
			Singleton<EffectManager>.I.Destroy(roundEffect);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (roundEffect != null) {
			Singleton<EffectManager>.I.Destroy(roundEffect);
		}
	}

	/// <summary>
	/// For example, "interval:3|effectTime:10" gives a 3 s interval and a 10 s effect. Entries
	/// without exactly one ':' or with a non-numeric value are skipped.
	/// </summary>
	public void SetupParamater(QuestGenerateModel.Stage.PlacementObject objData)
	{
		if(objData != null) {
			string variable = objData.variable;
			if(!string.IsNullOrEmpty(variable)) {
				//範囲
				string[] buff = variable.Split('|');
				for(int i = 0; i < buff.Length; ++i) {
					string[] param = buff[i].Split(':');
					if(param.Length  != 2) {
						continue;
					}
					
					float f = 0;
					if(float.TryParse(param[1], out f) == false) {
						continue;
					}
					
					if(buffParamHash.ContainsKey(param[0])) {
						buffParamHash[param[0]] = f;
					}
					else {
						buffParamHash.Add(param[0], f);
					}
				}
			}
		}
		if(buffParamHash.ContainsKey("interval")) {
			interval = (float)buffParamHash["interval"];
			// Interval is clamped to at least 0.1 s.
			if(interval <  0.1f) {
				interval = 0.1f;
			}
		}
		else {
			interval = 5.1f;
		}

		if (buffParamHash.ContainsKey("effectTime")) {
			effectTime = Util.Ftoi((float)buffParamHash["effectTime"]);
			if (effectTime < 1) {
				effectTime = 1;
			}
		} else {
			// Without an effectTime entry, a positive statVal2 from the attack is used, otherwise
			// 5. This needs attackData to be set, as SetupQuestData ensures before calling.
			if (attackData.hitDatas[0].statVal2 > 0) {
				effectTime = attackData.hitDatas[0].statVal2;
			} else {
				effectTime = 5;
			}
		}
		
		if (buffParamHash.ContainsKey("effectId")) {
			// Not range-checked; a value of 0 or below makes CreateRoundEffect create nothing.
			effectId = Util.Ftoi((float)buffParamHash["effectId"]);
			
		} else {
			effectId = defEffectId;
		}
	}

	public override bool IsAttackableToMonster () {
		return true;
	}

	/// <summary>
	/// Collects integer "effectId" values without duplicates, and adds defEffectId when none is
	/// found, so the list is never empty.
	/// </summary>
	public static List<int> GetPreLoadEffectIds(InGameManager.PlacementObject placementObject)
	{
		// 必要なエフェクトのキャッシュをロードしておく
		List<int> effectIds = new List<int>();
		
		if(placementObject != null) {
			string variable = placementObject.generateData.variable;
			if(!string.IsNullOrEmpty(variable)) {
				//範囲
				string[] buff = variable.Split('|');
				for(int i = 0; i < buff.Length; ++i) {
					string[] param = buff[i].Split(':');
					if(param.Length  != 2) {
						continue;
					}

					if (param[0] != "effectId") {
						continue;
					}

					int f = 0;
					if(int.TryParse(param[1], out f) == false) {
						continue;
					}

					int id = (int)f;
					if(!effectIds.Contains(id)) {
						effectIds.Add(id);
					}
				}
			}
		}

		if (effectIds.Count < 1) {
			int id = defEffectId;
			if(!effectIds.Contains(id)) {
				effectIds.Add(id);
			}
		}

		return effectIds;
	}

	private void OnEnable()
	{
		// Re-enabling recreates the effect and makes the pot targetable again; OnDisable undoes
		// both.
		CreateRoundEffect();
		SetTargetable(true);
	}

	private void OnDisable()
	{
		// エフェクト削除
		if(roundEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(roundEffect);
		}
		SetTargetable(false);
	}
}
