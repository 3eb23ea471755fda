/*
 * Push switch that, each time the count of qualifying characters on it rises, applies an
 * attack-table attack, shows a message, plays an effect and sound, and uses up one of a limited
 * number of activations. SetupQuestData loads the attack, the activation count (num 0 means
 * unlimited) and the variable keys efId, target and onlyCCJob. In AddTotalUserCountOnSwitch a
 * mirror client only forwards the new count to the host, while the original runs Enchant,
 * decrements RestCount and dies at zero. Mirrors apply the host's result in HandleCoopEvent.
 * RestCount and LastPushingUserId are stored on the Switch placement data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnchantPushSwitch : PushSwitch
{
	private AttackTable.Data attack;
	private bool mySelf;
	private bool onlyCCJob;
	private bool isInfinite;
	private SoundManager.SE enchantSE = SoundManager.SE.None;
	private int effectId = -1;
	private string msg = string.Empty;
	/// <summary>
	/// pushingCount from the previous UpdateSwitchState call, used to detect a rising count.
	/// </summary>
	private int prePushCount;
	/// <summary>
	/// True only with "target:1" and when every hit effect is 10, 35 or 243.
	/// </summary>
	private bool isMyselfHealAttackData;
	private bool isBurstHeal;
	/// <summary>
	/// -1 means unlimited. Reads 0 and ignores writes when baseData is not a Switch.
	/// </summary>
	public int RestCount {
		get {
			var placeObj = baseData as InGameManager.Switch;
			if (placeObj == null) {
				return 0;
			}
			return placeObj.restCount;
		}
		set {
			var placeObj = baseData as InGameManager.Switch;
			if (placeObj == null) {
				return;
			}
			placeObj.restCount = value;
		}
	}
	
	public int LastPushingUserId {
		get {
			var placeObj = baseData as InGameManager.Switch;
			if (placeObj == null) {
				return -1;
			}
			return placeObj.lastPushingUserId;
		}
		set {
			var placeObj = baseData as InGameManager.Switch;
			if (placeObj == null) {
				return;
			}
			placeObj.lastPushingUserId = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		this.reactionSE = SoundManager.SE.None;
		this.enchantSE = SoundManager.SE.charagacha_lowrare;

		if (data != null && data.generateData != null) {
			if (AttackTable.Datas.ContainsKey(data.generateData.atkId)) {
				attack = AttackTable.Datas[data.generateData.atkId];
			}
			// num 0 makes the switch unlimited.
			if (data.generateData.num == 0) {
				RestCount = -1;
				isInfinite = true;
			} else {
				// A restCount above -1 already on the Switch data is kept instead of num. For
				// example, a stored 0 stays 0 and the switch is destroyed below.
				var restCountFlag = false;
				var placeObj = baseData as InGameManager.Switch;
				if (placeObj != null) {
					if (placeObj.restCount > -1) {
						restCountFlag = true;
					}
				} else {
					restCountFlag = false;
				}
				if (!restCountFlag && data.generateData.num > 0) {
					RestCount = data.generateData.num;
				}
			}
			if (!string.IsNullOrEmpty(data.generateData.te)) {
				this.msg = data.generateData.te;
			}
			var variable = data.generateData.variable;
			if (!string.IsNullOrEmpty(variable)) {
				var varSplited = variable.Split('|');
				foreach (var variableStr in varSplited) {
					var vs = variableStr.Split(':');
					if (vs.Length == 2) {
						// "efId:<int>" sets the effect. "target:1" sets mySelf, and checks the
						// heal data only when the attack was loaded above. "onlyCCJob:1" limits
						// activation to advanced-job players.
						if (vs[0] == "efId") {
							int ef = 0;
							if (int.TryParse(vs[1], out ef)) {
								this.effectId = ef;
								continue;
							}
						}

						if (vs[0] == "target") {
							int t = 0;
							if (int.TryParse(vs[1], out t)) {
								if (t == 1) {
									mySelf = true;
									if (attack == null) {
										continue;
									}
									isMyselfHealAttackData = IsMyselfHealAttackData(attack);
								}
								continue;
							}
						}

						if (vs[0] == "onlyCCJob") {
							int cc = 0;
							if (int.TryParse(vs[1], out cc)) {
								if (cc == 1) {
									this.onlyCCJob = true;
								}
							}
						}
					}
				}
			}
			if ((RestCount <= 0 && !isInfinite)) {
				Destroy(gameObject);
			}
		}

		// Evaluated even when data is null, in which case attack is null and the result is false.
		isBurstHeal = IsBurstHealAttackData(attack);
	}
	
	protected override void OnTriggerStay(Collider collider)
	{
		// Characters are collected only while the stage is in the Playing state.
		if(Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Playing) {
			AddCharaFromCollider(collider);
		}
		return;
	}

	protected override void AddTotalUserCountOnSwitch(int count)
	{
		if (pushingCount == count) {
			// 変化がない
			return;
		}
		if (CoopMode == CoopModeType.MIRROR) {
			// ミラーはSendInGameEventPacketToHostでホストへパケット送るだけ。ただし、自身の変化がある時はレスポンスを待ってから処理する
			Coop_Model_Integer model = new Coop_Model_Integer();
			model.IntegerValue = count;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			// The mirror leaves pushingCount untouched, so every change keeps being forwarded
			// until the host responds.
			Singleton<CoopManager>.I.SendInGameEventPacketToHost(model, true, null);
		} else {
			// Only an increase triggers Enchant. For example, 1→2 fires once, while 2→1 only
			// stores the new count.
			if (pushingCount < count) {
				if (RestCount > 0 || isInfinite) {
					// Must be set before Enchant, because GetTargets compares the local character
					// with this id.
					LastPushingUserId = Singleton<StageManager>.I.GetStageObjectId(GetLastPushingUser());
					Enchant ();
					
					if (!isInfinite) {
						RestCount--;
					}
					if (RestCount <= 0 && !isInfinite) {
						Death ();
					}
				}
			}
			pushingCount = count;
		}
	}
	
	protected void Enchant ()
	{
		if (this.attack != null) {
			CreateAttackCollision ();
		}
		if (!string.IsNullOrEmpty (this.msg)) {
			Singleton<UIManager>.I.CommonUI.OpenLineDialog (this.msg);
		}
		// The default -1 means no effect; 0 and above are played.
		if (this.effectId > -1) {
			PlayEffect (effectId);
		}
		if (this.enchantSE != SoundManager.SE.None) {
			Singleton<SoundManager>.I.Play (this.enchantSE);
		}
	}
	
	protected void CreateAttackCollision ()
	{
		var t = GetTargets (attack);
		if (t != null) {
			for (var i = 0; i < t.Count; i++) {
				// When targeting enemies, enemy puppets are skipped.
				if (attack.hitDatas [0].target == (int)AttackTable.TargetType.Enemy) {
					var enemyPuppet = t [i] as Player;
					if (enemyPuppet != null && enemyPuppet.IsEnemyPuppet) {
						continue;
					}
				}

				if ((t [i].IsPuppet && t [i].IsMirror) || t [i].IsDead ()) {
					// ミラー人形は除外
					// Hpが 0 のプレイヤーに対しては当たり判定を出さない
					continue;
				}
				if (onlyCCJob) {
					var player = t [i] as Player;
					if (player != null) {
						if (!player.IsAdvancedJob()) {
							continue;
						}
					}
				}
				// Zero-size box applied directly with BeHurt. The team id of both the collision's
				// attacker and its attack is set to 0.
				var ac = AttackCollision.CreateAttackBoxCollision (this, gameObject, attack, 0, Vector3.zero, Vector3.zero, string.Empty, 0.01f);
				ac.attack.IsSurehit = true;
				ac.Attacker.TeamID = 0;
				ac.attack.TeamId = 0;
				// For self-heal data, the target itself is set as the attacker.
				if (this.isMyselfHealAttackData) {
					ac.SetupAttacker(t [i]);
				}
				t [i].BeHurt (gameObject, ac);
			}
		}
	}
	
	/// <summary>
	/// Target returns only the local character when mySelf is set and that character pushed last,
	/// otherwise all user players. Enemy returns nothing on mirrors. SelfAlly returns only the
	/// local pusher under self-heal data. Every other case returns null, so nothing is hit.
	/// </summary>
	List<Character> GetTargets (AttackTable.Data attack)
	{
		if (attack == null || attack.hitDatas == null || attack.hitDatas.Count < 1) {
			return null;
		}
		if (attack.hitDatas [0].target == (int)AttackTable.TargetType.Target) {
			//自分なら自分だけ
			if (mySelf) {
				if (Singleton<CharacterManager>.I.myChara == Singleton<StageManager>.I.GetStageObject (LastPushingUserId)) {
					var myself = new List<Character> ();
					myself.Add (Singleton<CharacterManager>.I.myChara);
					return myself;
				} else {
					return null;
				}
			} else {
				//みんな
				return Singleton<CharacterManager>.I.GetUserPlayers ();
			}
		} else if (attack.hitDatas [0].target == (int)AttackTable.TargetType.Enemy) {
			if (CoopMode == CoopModeType.MIRROR) {
				return null;
			} else {
				return Singleton<CharacterManager>.I.GetEnemies ();
			}
		} else if (attack.hitDatas [0].target == (int)AttackTable.TargetType.SelfAlly) {
			//自分なら自分だけ
			if (mySelf && isMyselfHealAttackData) {
				if (Singleton<CharacterManager>.I.myChara == Singleton<StageManager>.I.GetStageObject (LastPushingUserId)) {
					var myself = new List<Character> ();
					myself.Add (Singleton<CharacterManager>.I.myChara);
					return myself;
				}
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Returns true only if every hit effect is 10, 35 or 243. An empty hit list also returns true.
	/// </summary>
	protected bool IsMyselfHealAttackData(AttackTable.Data attack)
	{
		if (attack == null || attack.hitDatas == null) {
			return false;
		}
		foreach (var h in attack.hitDatas) {
			var effectId = h.effect;
			switch (effectId) {
			case 10:
			case 35:
			case 243:
				break;
			default:
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// True if any hit has effect 243, which makes IgnoreChara exclude players whose burst gauge
	/// cannot update.
	/// </summary>
	protected bool IsBurstHealAttackData(AttackTable.Data attack)
	{
		if (attack == null || attack.hitDatas == null) {
			return false;
		}
		foreach (var h in attack.hitDatas)
		{
			var effect_id = h.effect;
			if (effect_id == 243)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Collects integer "efId" values without duplicates. Unlike the pot, no default is added, so
	/// the list can be empty.
	/// </summary>
	public static List<int> GetPreLoadEffectIds(InGameManager.PlacementObject placementObject)
	{
		// 必要なエフェクトのキャッシュをロードしておく
		List<int> effectIds = new List<int>();

		if (placementObject != null && placementObject.generateData != null) {
			string variable = placementObject.generateData.variable;
			if (!string.IsNullOrEmpty(variable)) {
				//範囲
				string[] buff = variable.Split('|');
				for (int i = 0; i < buff.Length; ++i) {
					string[] param = buff[i].Split(':');
					if (param.Length  != 2) {
						continue;
					}
					
					if (param[0] != "efId") {
						continue;
					}
					
					int f = 0;
					if (int.TryParse(param[1], out f) == false) {
						continue;
					}
					
					int id = (int)f;
					if (!effectIds.Contains(id)) {
						effectIds.Add(id);
					}
				}
			}
		}
		return effectIds;
	}

	#region CoopFunction
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		if (model.packet_type == PACKET_TYPE.SWITCHBASE_VALIDATE) {
			var switchBaseValidate = model as Coop_Model_SwitchBaseValidate;
			// The host's remaining count and pusher overwrite local state, then Enchant runs here
			// so each client resolves its own targets. base.HandleCoopEvent runs for every packet.
			RestCount = switchBaseValidate.rst;
			LastPushingUserId = switchBaseValidate.puId;
			Enchant();
			if (RestCount <= 0 && !isInfinite) {
				Death();
			}
		}
		return base.HandleCoopEvent(model);
	}
	#endregion

	protected override void UpdateSwitchState()
	{
		// Invalidates when nobody is pushing. On a rising count it records the last pusher, then
		// validates.
		if (IsValid && pushingCount == 0) {
			Invalidate();
		} else if (prePushCount < pushingCount) {
			if (usersOnMyself.Count > 0) {
				LastPushingUserId = Singleton<StageManager>.I.GetStageObjectId(GetLastPushingUser());
			}
			Validate();
		}
		RemoveUserListFromIgnoreCharacter();
		prePushCount = pushingCount;
	}

	public Character GetLastPushingUser()
	{
		// Scans from the end of usersOnMyself and returns the first user whose statuses pass the
		// white and black lists, or null if none pass.
		for(int i = usersOnMyself.Count - 1; i >= 0; i--)
		{
			var statusList = usersOnMyself[i].GetStatusList();
			bool checkResult = CheckList(statusIdWhiteList, statusIdBlackList, (sId) => {
				return statusList[sId] != null;
			});
			if (checkResult) {
				return usersOnMyself[i];
			}
		}
		return null;
	}

	protected override bool IgnoreChara(Character chara)
	{
		// Non-advanced-job players are ignored under onlyCCJob before the base rules apply.
		if (onlyCCJob) {
			var player = chara as Player;
			if (player != null && !player.IsAdvancedJob()) {
				return true;
			}
		}
		if (isBurstHeal) {
			//ガッツMAXの人は対象から外す
			var player = chara as Player;
			if (player != null && player.burstSkillGaugeController != null && player.burstSkillGaugeController.IsEnableUpdateGaugeVal == false) {
				return true;
			}
		}
		return base.IgnoreChara(chara);
	}
	/// <summary>
	/// Validate and invalidate sounds are silenced; Enchant plays enchantSE instead.
	/// </summary>
	protected override void ValidateSE()
	{
	}
	protected override void InvalidateSE()
	{
	}

	public override bool IsAttackableToMonster () {
		return true;
	}
}
