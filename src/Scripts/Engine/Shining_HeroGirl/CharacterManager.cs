/*
 * Gathers resource paths for units, monsters, summons and AI, and spawns characters for the
 * in-game, town, area, gacha and equip scenes. Each Load* coroutine builds a list of paths from
 * master tables, global data or unit cards, and then yields on one ResourceManager.LoadAsync call
 * so that callers can wait for those assets before spawning. CreatePaths and GetVoicePaths collect
 * the model, weapon, motion and voice paths for a single unit, and GetVoicePaths appends into the
 * caller's list. The Pop* methods create a model through CreatePlayer, CreateGhost or an
 * instantiated prefab. They then set its layer, parent, team and parameters, attach animations and
 * start the idle motion. Several of them register the result with AddCharacter and assign
 * DePopCharacter to its DepopCharacter delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class CharacterManager : Singleton<CharacterManager>
{
	/// <summary>
	/// 人型敵用モーションの読み込み
	/// </summary>
	/// <param name="monsterId"></param>
	/// <returns></returns>
	public IEnumerator LoadMotionsEnemyHuman(int monsterId)
	{
		// This method adds paths with no duplicate check, so the list goes to LoadAsync exactly as
		// it is built.
		var paths = new List<string>();

		// monsterId must exist in MonsterTable.Datas; the loaded default and extend data are
		// written back onto this record.
		var monsterData = MonsterTable.Datas[monsterId];
		var modelId = monsterData.modelId;
		// A temporary unit and card are built from the monster's master data, so the card-based
		// motion path helpers used for player units can resolve this enemy's motions.
		var unit = new UnitModel.Param();
		var card = new CardModel.Param();
		unit.Card = card;
		card.cardId = modelId;
		card.comboNum = 1;
		card.styleId = monsterData.styleId;
		card.weaponClass = monsterData.weaponClass;
		card.weaponSubId = monsterData.weaponSubId;
		card.motionSubType = (int)monsterData.motionSubType;
		// motionType is the ten-millions digit of the model id: for 20600000, 20600000 / 10000000
		// = 2 and 2 % 10 = 2.
		card.motionType = (int)((card.cardId / 10000000) % 10);

		// 基本モーションのロード
		yield return StartCoroutine(LoadCardDefaultData(card));

		// サブ武器モーションのロード
		yield return StartCoroutine(LoadCardDefaultData(card, card.weaponSubId));

		// モンスターマスタにデフォルトモーションを保存しておく
		monsterData.defaultData = card.defaultData;

		// Extend data is loaded and copied into the monster record only for a positive
		// ExtendDataId; for zero or below, cardExtendData is left as it was.
		if (0 < card.ExtendDataId)
		{
			// エクステンドデータのロード
			yield return StartCoroutine(LoadCardExtendData(card));

			// モンスターマスタにエクステンドデータを保存しておく
			monsterData.cardExtendData = card.extendData;
		}

		// AS1～4を設定
		if (0 < monsterData.skills.Count)
		{
			// Up to four skill ids are copied in order: index 0 to asId1, 1 to asId2, 2 to
			// asExtId1 and 3 to asExtId2. A shorter list leaves the remaining slots as a new
			// CardModel.Param has them, and entries past the fourth are ignored.
			card.asId1 = monsterData.skills[0];
		}
		if (1 < monsterData.skills.Count)
		{
			card.asId2 = monsterData.skills[1];
		}
		if (2 < monsterData.skills.Count)
		{
			card.asExtId1 = monsterData.skills[2];
		}
		if (3 < monsterData.skills.Count)
		{
			card.asExtId2 = monsterData.skills[3];
		}

		// モーションパスリストの作成
		paths.AddRange(unit.GetMotionPathInGame(0));
		// Sub-weapon motions are added only when the card reports a valid sub weapon type;
		// GetMotionPathInGame(0) above supplies the main set.
		if (!card.IsInvalidWeaponSubType)
		{
			paths.AddRange(unit.GetMotionPathInGame(card.WeaponSubType));
		}

		// ヒヨリ出陣モーションを設定
		if (modelId == 20600000)
		{
			// This one model id also gets the card's event sitting motion path.
			paths.Add(card.GetMotionPathEventSitting());
		}

		// モーションを読み込む
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	/// <summary>
	/// モンスターモーションの読み込み
	/// </summary>
	/// <param name="monsterId"></param>
	/// <returns></returns>
	public IEnumerator LoadAsyncMonsterAnimations(int monsterId)
	{
		// Each motion name listed for the monster in monsterMotions is prefixed with "anm_" and
		// turned into an asset path. Repeated names give the same path, which is kept once. The
		// lookup by monsterId must succeed.
		var paths = new List<string>();

		foreach (var name in Singleton<GlobalDataManager>.I.monsterMotions[monsterId])
		{
			var path = AssetModel.Monster.GetMotionAssetPath(monsterId, "anm_" + name);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}

		// モーションを読み込む
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	/// <summary>
	/// プレイヤープレハブを読み込む
	/// </summary>
	public UnityEngine.Object LoadPlayerPrefab(int modelId, CardModel.Param.JobStyleScene scene)
	{
		var path = CardModel.Param.GetModelPath(modelId, scene);
		var prefab = Singleton<ResourceManager>.I.Load(path);
		return prefab;
	}

	/// <summary>
	/// サモン用モンスターの読み込み
	/// </summary>
	public IEnumerator LoadSummonsMonster()
	{
		// paths collects model and AI assets, while monsterIds collects the monsters whose motions
		// are loaded separately through GlobalDataManager.
		var paths = new List<string>();
		var monsterIds = new List<int>();
		// Every hit of every attack in AttackTable is scanned, so the candidates come from the
		// whole table and not from a single quest.
		foreach (var atk in AttackTable.Datas.Values)
		{
			foreach (var hit in atk.hitDatas)
			{
				// サモンモンスター
				if (hit.effect != 105)
				{
					// サモンじゃないので何もしない
					continue;
				}

				// For these hits num0 holds the monster id, and hits whose monster has no model to
				// create are skipped.
				var monsterId = hit.num0;
				if (!Monster.IsCreateModel(monsterId))
				{
					continue;
				}

				var monsterData = MonsterTable.Datas[monsterId];
				var modelId = monsterData.modelId;
				// Only monsters that IsAnimationModel accepts are queued for motions, each id
				// once; model and AI paths are added for every monster that passed the check
				// above.
				if (Monster.IsAnimationModel(monsterId, modelId) && !monsterIds.Contains(monsterId))
				{
					monsterIds.Add(monsterId);
				}
				// モデル追加
				{
					var path = AssetModel.Monster.GetAssetPath(modelId);
					if (!paths.Contains(path))
					{
						paths.Add(path);
					}
				}
				// AIを追加
				{
					// The AI path is requested with a second argument of 0 and is deduplicated in
					// the same way as the model path.
					var path = AssetModel.Monster.GetAiAssetPath(monsterId, 0);
					if (!paths.Contains(path))
					{
						paths.Add(path);
					}
				}
			}
		}

		// Monster守護獣はAttackTableに紐付けているわけではないので個別で追加読み込み
		if (Singleton<GlobalDataManager>.I.m_CurrentQuest != null &&
			Singleton<GlobalDataManager>.I.m_CurrentQuest.IsMonsterHelperQuest)
		{
			// The helper monster is used only when the current quest exists and reports
			// IsMonsterHelperQuest, and when the helper info is non-null.
			var enemy = Singleton<GlobalDataManager>.I.m_HelperMonsterInfo;
			if (enemy != null)
			{
				var monsterId = enemy.monster.id;
				// The id is appended here without the Contains check used in the attack loop.
				monsterIds.Add(monsterId);
				var monsterData = MonsterTable.Datas[monsterId];
				var modelId = monsterData.modelId;
				// モデル追加
				{
					var path = AssetModel.Monster.GetAssetPath(modelId);
					if (!paths.Contains(path))
					{
						paths.Add(path);
					}
				}
				// AIを追加
				{
					// The AI path comes from the helper's own ai parameter and not from the
					// monster id.
					var path = AssetModel.Monster.GetHelperMonsterAiAssetPath(enemy.param.ai);
					if (!paths.Contains(path))
					{
						paths.Add(path);
					}
				}
			}
		}

		// When LoadSummonsMonsterMotions invokes the callback, the callback appends motion data
		// paths to the captured paths list. The final LoadAsync must come after this yield so that
		// those paths are part of the request.
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadSummonsMonsterMotions(
			monsterIds,
			() =>
			{
				var summonMonsterMotionDatas = Singleton<GlobalDataManager>.I.LoadSummonsMonsterMotionDatas();
				paths.AddRange(summonMonsterMotionDatas);
				return;
			})
		);

		// Models, AI and the motion data paths added by the callback are loaded in one request.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	/// <summary>
	/// オートモードで出陣する予定もないのにAIをロードする必要はないので
	/// オートモード時の専用シーン
	/// </summary>
	/// <returns></returns>
	public IEnumerator LoadAutoModeAsset()
	{
		// Only hits with effect 201 contribute, and their value field selects the auto mode AI
		// asset. Each path is kept once.
		var paths = new List<string>();
		foreach (var atk in AttackTable.Datas.Values)
		{
			foreach (var hit in atk.hitDatas)
			{
				if (hit.effect != 201)
				{
					continue;
				}

				var path = AssetModel.AutoMode.GetAIAssetPath(hit.value);
				if (!paths.Contains(path))
				{
					paths.Add(path);
				}
			}
		}

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	public IEnumerator LoadFriendAIAsset(List<UnitModel.Param> units)
	{
		var paths = new List<string>();

		// In domination mode, the playable AI assets for each non-null unit's card are queued
		// first.
		if (Singleton<InGameManager>.I.IsDominationMode())
		{
			for (int i = 0; i < units.Count; i++)
			{
				UnitModel.Param unit = units[i];
				if (unit == null)
				{
					continue;
				}

				List<QuestGenerateModel.PlayableAIInfo> infoList =
					Singleton<InGameManager>.I.LookUpPlayableAIInfoList(unit.Card);
				foreach (QuestGenerateModel.PlayableAIInfo info in infoList)
				{
					// Asset names are prefixed with "AISystem/Player/" before GetAIAssetPath
					// builds the path.
					string path = AssetModel.FriendAI.GetAIAssetPath("AISystem/Player/" + info.aiAssetName);
					if (!paths.Contains(path))
					{
						paths.Add(path);
					}
				}
			}
		}

		// Summon player AI assets are gathered for every non-null unit in any mode. Both passes
		// share one paths list, so an asset found by both lookups is loaded once.
		for (int i = 0; i < units.Count; i++)
		{
			UnitModel.Param unit = units[i];
			if (unit == null)
			{
				continue;
			}

			List<QuestGenerateModel.PlayableAIInfo> infoList =
				Singleton<InGameManager>.I.LookUpSummonPlayerAIInfoList(unit.Card);
			foreach (QuestGenerateModel.PlayableAIInfo info in infoList)
			{
				string path = AssetModel.FriendAI.GetAIAssetPath("AISystem/Player/" + info.aiAssetName);
				if (!paths.Contains(path))
				{
					paths.Add(path);
				}
			}
		}

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	/// <summary>
	/// デフォルトの基本モーションのパスを取得する
	/// </summary>
	/// <returns></returns>
	public List<string> GetDefaultAction()
	{
		// Returns motion names rather than loaded assets, one group for each weapon type enum
		// value from 1 to 11.
		var paths = new List<string>();
		foreach (int weaponTypeInt in System.Enum.GetValues(typeof(Refer.WeaponType)))
		{
			var weaponType = weaponTypeInt;
			// Enum values at or below 0, or at or above 12, are skipped.
			if (weaponType <= 0 || 12 <= weaponType)
			{
				continue;
			}

			// A name is "act_", then the weapon type padded to four digits, then a four-digit
			// suffix. For weapon type 3 the default branch gives act_00030001 and act_00030004.
			// Type 9 gets 0001 and 0002, type 10 only 0003, and type 11 gets neither here.
			if (weaponType == 9)
			{
				// ライトガンは逆になっている
				paths.Add("act_" + weaponType.ToString("0000") + "0001");
				paths.Add("act_" + weaponType.ToString("0000") + "0002");
			}
			else if (weaponType == 10)
			{
				paths.Add("act_" + weaponType.ToString("0000") + "0003");
			}
			else if (weaponType == 11)
			{
				// 派生モードなし
			}
			else
			{
				paths.Add("act_" + weaponType.ToString("0000") + "0001");
				paths.Add("act_" + weaponType.ToString("0000") + "0004");
			}
			// Each accepted weapon type also gets the suffix 0100.
			paths.Add("act_" + weaponType.ToString("0000") + "0100");

			// 釣り竿
			if (Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction &&
				weaponType == 6)
			{
				// Only type 6 with the player's isRodSpecialAction flag set takes 0006; every
				// other case falls through to 0005.
				paths.Add("act_" + weaponType.ToString("0000") + "0006");
			}
			else
			{
				paths.Add("act_" + weaponType.ToString("0000") + "0005");
			}
		}
		return paths;
	}

	/// <summary>
	/// Builds one unit's asset path list in a fixed order: icon and icon mask (both skipped for
	/// ghosts), the in-game character model, the weapon model, card motions, weapon motions and
	/// then voices. Nothing is deduplicated here.
	/// </summary>
	private List<string> CreatePaths(UnitModel.Param i_unit, bool isGhost = false )
	{
		var card = i_unit.Card;
		var paths = new List<string>();
		if( !isGhost )
		{
			// アイコン
			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));
		}

		// モデル
		paths.Add(CardModel.Param.GetModelPath(card.GetModelId(), CardModel.Param.JobStyleScene.InGame));

		// 武器
		paths.Add(WeaponModel.GetModelPath(i_unit.Weapon.appearanceId));

		// sublot
		if (i_unit.Weapon.WeaponType == Refer.WeaponType.DoubleSword)
		{
			// Double swords add a second weapon model path, requested with the extra true
			// argument.
			paths.Add(WeaponModel.GetModelPath(i_unit.Weapon.appearanceId, true));
		}

		// card
		paths.AddRange(i_unit.GetMotionPathInGame(0));
		if (!card.IsInvalidWeaponSubType)
		{
			paths.AddRange(i_unit.GetMotionPathInGame(card.WeaponSubType));
		}

		// weapon
		var weaponData = i_unit.Weapon;
		// Weapon motions follow the card motions. The voices that come next are added by
		// GetVoicePaths with emotionLoad left false, so greeting and Sad voices are not added by
		// this method.
		paths.AddRange(weaponData.GetMotionPathInGame());

		// voice
		GetVoicePaths(paths, card);

		return paths;
	}

	/// <summary>
	/// ボイスのパス取得
	/// </summary>
	/// <param name="paths">Paths.</param>
	/// <param name="card">Card.</param>
	/// <param name="emotionLoad">イベント用として強制ロードするならTrue. </param>
	private void GetVoicePaths(List<string> paths, CardModel.Param card, bool emotionLoad = false)
	{
		// Every voice path depends on the config's IsSEAssetLoad; when it is false, the caller's
		// list is left unchanged.
		if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
		{
			// The twelve base voices for the card are always added once loading is enabled.
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack1));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack2));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Appear));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage1));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage2));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage3));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Die));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Rest));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Return));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Skill));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Start));
			paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Win));
			if (emotionLoad)
			{
				// The five greetings plus Happy and Sad are added only for emotion loading.
				// Without it, Happy alone is added when InGameManager reports a rod character.
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Sad));
			}
			else if (Singleton<InGameManager>.I.existRodCharacter)
			{	// 釣りクエストなら
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
			}
			// The Bath voice depends only on existHotSprings, whatever emotionLoad is.
			if (Singleton<InGameManager>.I.existHotSprings)
			{	// 温泉クエストなら入浴ボイスも
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Bath));
			}
			// voiceType works as a tier. A value of 1 adds the first set of _Change voices, plus
			// Bath_Change when there are hot springs. A value of 2 or more adds the second set on
			// top of that, and 0 adds neither set.
			if (1 <= card.voiceType)
			{
				// バトントーク1回目
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Skill_Change));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack1_Change));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Attack2_Change));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage1_Change));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage2_Change));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Damage3_Change));
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Rest_Change));
				if (Singleton<InGameManager>.I.existHotSprings)
				{	// 入浴もバトントーク入っているなら
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Bath_Change));
				}
				if (2 <= card.voiceType)
				{
					// バトントーク2回目
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Appear_Change));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Return_Change));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Win_Change));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Die_Change));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy_Change));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Angry_Change));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Sad_Change));
					paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1_Change));
				}
			}
			// ルーンセイバー・狂化発動
			if (card.weaponClass == 10)
			{
				// weaponClass 10 adds BerserkInvoke, 11 adds RuneSaberBurst, and any other class
				// adds neither.
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.BerserkInvoke));
			}
			if (card.weaponClass == 11)
			{
				paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.RuneSaberBurst));
			}

			//最大絆状態では、『バトンタッチ』のスキルは使用できないのでスキップ
			if (!Singleton<CoopManager>.I.IsCoop4)  // 最大絆を除外
			{
				// バトンタッチ
				bool isActive = false;
				// A skill id counts only when it is positive and present in ActionSkillTable.
				// asExtId1 is checked first, and isActive then stops asExtId2 from adding the same
				// BatonTouchActive path a second time.
				if (0 < card.asExtId1 && ActionSkillTable.Datas.ContainsKey(card.asExtId1))
				{
					var skillData = ActionSkillTable.Datas[card.asExtId1];
					if (skillData.IsBatonTouchSkill())
					{
						paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.BatonTouchActive));
						isActive = true;
					}
				}
				if (!isActive && 0 < card.asExtId2 && ActionSkillTable.Datas.ContainsKey(card.asExtId2))
				{
					var skillData = ActionSkillTable.Datas[card.asExtId2];
					if (skillData.IsBatonTouchSkill())
					{
						paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.BatonTouchActive));
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns null for a null unit. Otherwise it creates the in-game model for the card's model
	/// id, parents it under FriendRootTransform on the Player layer and adds a component of type T.
	/// </summary>
	public Character PopUserPlayer<T>(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation) where T : Component
	{
		if (unit == null)
		{
			return null;
		}

		Player player = null;
		
		player = this.CreatePlayer(
			unit.Card.GetModelId(),
			popPosition,
			popRotation,
			CardModel.Param.JobStyleScene.InGame);
		player.myTransform.parent = FriendRootTransform;
		player.gameObject.name = "Player";
		player.gameObject.layer = LayerMask.NameToLayer("Player");
		player.SetupParameterFromUnitModel(unit);
		if (Singleton<InGameManager>.IsValid())
		{
			// Team falls back to 0 when no InGameManager instance is valid.
			player.TeamID = Singleton<InGameManager>.I.UserTeamId;
		}
		else
		{
			player.TeamID = 0;
		}
		player.SetupHpBar();
		// T is added before the animations are attached, and the reference is kept so
		// AdjustmentChareAttackTimes can be called at the end.
		Component c = player.gameObject.AddComponent<T>();
		if (unit != null && unit.Card != null)
		{
			// motionType is copied from the card before AddAnimationComponent and
			// AttachPlayerAnimationInGame run.
			player.motionType = unit.Card.motionType;
		}
		this.AddAnimationComponent(player);
		this.AttachPlayerAnimationInGame(player, player.ComboNum);

		if (Singleton<InGameManager>.IsValid())
		{
			player.SetupAllSpecialAction();
		}

		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			// Emotion animations for set 0 and for the sub weapon type are attached only in coop.
			this.AttachPlayerEmotionAnime(player, 0);
			if (!unit.Card.IsInvalidWeaponSubType)
			{
				this.AttachPlayerEmotionAnime(player, unit.Card.WeaponSubType);
			}
		}

		// Idle starts before SetupMotionSpeed applies AttackSpeedRate.
		player.PlayMotionIdle();

		player.SetupMotionSpeed(player.AttackSpeedRate);

		// The as cast gives null for any other component type, so only a UserController gets the
		// adjustment.
		var userController = c as UserController;
		if (userController != null)
		{
			userController.AdjustmentChareAttackTimes();
		}

		return player;
	}

	/// <summary>
	/// Follows the same build order as PopUserPlayer, but on the Friend layer. The team is always
	/// taken from InGameManager, and no controller component is added. unit must be non-null,
	/// because unit.Card is read in the first call.
	/// </summary>
	public Character PopAIPlayer(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation)
	{
		Player player = null;

		player = this.CreatePlayer(
			unit.Card.GetModelId(),
			popPosition,
			popRotation,
			CardModel.Param.JobStyleScene.InGame);
		player.myTransform.parent = FriendRootTransform;
		player.gameObject.name = "Player";
		player.gameObject.layer = LayerMask.NameToLayer("Friend");
		player.SetupParameterFromUnitModel(unit);
		player.TeamID = Singleton<InGameManager>.I.UserTeamId;
		player.SetupHpBar();
		if (unit != null && unit.Card != null)
		{
			player.motionType = unit.Card.motionType;
		}
		this.AddAnimationComponent(player);
		this.AttachPlayerAnimationInGame(player, player.ComboNum);

		if (Singleton<InGameManager>.IsValid())
		{
			player.SetupAllSpecialAction();
		}

		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			this.AttachPlayerEmotionAnime(player, 0);
			if (!unit.Card.IsInvalidWeaponSubType)
			{
				this.AttachPlayerEmotionAnime(player, unit.Card.WeaponSubType);
			}
		}

		player.PlayMotionIdle();

		player.SetupMotionSpeed(player.AttackSpeedRate);
		return player;
	}


	public Character PopGhost<T>(UnitModel.Param unit, CardModel.Param rawCard, Vector3 popPosition, Quaternion popRotation) where T : AIControllerBase
	{
		// CreateGhost builds the Player, and rawCard is kept as GhostRawCard.
		Player player = this.CreateGhost<Player>(
			unit.Card.GetModelId(),
			popPosition,
			popRotation,
			CardModel.Param.JobStyleScene.InGame);

		player.GhostRawCard = rawCard;
		player.myTransform.parent = FriendRootTransform;
		player.gameObject.name = "Ghost";
		player.TeamID = Singleton<InGameManager>.I.UserTeamId;
		player.animation.cullingType = AnimationCullingType.AlwaysAnimate;	// プレイヤー操作の場合は必ずアニメーションは動かしたいので
		player.gameObject.SetActive(true);		// 一回 AIControllerBase の Start() で動かしたいため

		// ヒットも受けない・仲間同士でも当たり判定を持たない
		player.SetHitMode(false);
		player.gameObject.layer = LayerMask.NameToLayer("StageAndCharaHitOnly");
		player.myTransform.FindChild("HitForOtherChara").gameObject.layer
			= LayerMask.NameToLayer("StageAndCharaHitOnly");
		player.myTransform.FindChild("HitForOtherChara").gameObject.SetActive(false);
		player.IsTargetable = false;
		player.IsNoDamage = true;

		// The sensor area radius is set to 100.
		player.SensorArea.radius = 100f;

		player.SetupParameterFromUnitModel(unit);
		// The ghost gets the stealth shader, a unit scale and no shadow before its animations are
		// attached.
		player.SetupStealthShader();
		player.Idle();
		player.PlayMotionIdle();
		player.myTransform.localScale = Vector3.one;
		player.hasShadow = false;

		if (unit != null && unit.Card != null)
		{
			player.motionType = unit.Card.motionType;
		}
		this.AddAnimationComponent(player);
		this.AttachPlayerAnimationInGame(player, player.ComboNum);

		if (Singleton<InGameManager>.IsValid())
		{
			player.SetupAllSpecialAction();
		}
		player.PlayMotionIdle();
		player.SetupMotionSpeed(player.AttackSpeedRate);
		// T is added only after all of the setup above.
		player.gameObject.AddComponent<T>();

		return player;
	}

	public Player PopGachaPreviewPlayer(CardModel.Param card)
	{
		// The model is created from cardId directly, not from GetModelId, at the origin with no
		// rotation. A null result is returned unchanged.
		Player player = this.CreatePlayer(
			card.cardId,
			Vector3.zero,
			Quaternion.identity,
			CardModel.Param.JobStyleScene.Gacha);
		if (player != null)
		{
			player.gameObject.name = "Player";
			player.gameObject.layer = LayerMask.NameToLayer("Player");
			// The weapon is the default for the card's WeaponType, and player.unit is a new
			// UnitModel.Param holding only this card.
			player.SetupWeapon(WeaponModel.GetDefaultWeapon(card.WeaponType));
			player.motionType = card.motionType;
            player.unit = new UnitModel.Param();
            player.unit.Card = card;
            AttachPlayerAnimationGachaPreview(player);
            player.PlayMotionIdle();

            // 重力は不意に落下するので無効化
            player.IsGravity = false;

            // The shadow is hidden through SetShadowVisible(false, true).
            player.SetShadowVisible(false, true);
			// baseData and questData are new objects and the team is 0, so the preview carries no
			// quest state.
			player.baseData = new InGameManager.Data();
			player.baseData.questData = new StageObject.QuestData();
			player.Hp = player.MaxHp = JUDGE_CUTIN_PREFAB_TYPE;
			player.TeamID = 0;
		}
		return player;
	}
	
	public Player PopWeaponEquipPlayer(CardModel.Param card, WeaponModel.Param weapon, List<WeaponModel.Param> weapons)
	{
		// Works like the gacha preview, but uses GetModelId, the Equip scene and the given weapon,
		// and passes the weapons list to the animation attacher.
		Player player = this.CreatePlayer(
			card.GetModelId(),
			Vector3.zero,
			Quaternion.identity,
			CardModel.Param.JobStyleScene.Equip);
		if (player != null)
		{
			player.gameObject.name = "Player";
			player.gameObject.layer = LayerMask.NameToLayer("Player");
			player.unit = new UnitModel.Param();
			player.unit.Card = card;
			player.unit.Weapon = weapon;
			player.SetupWeapon(weapon);
			player.motionType = card.motionType;
			AttachPlayerAnimationEquipWeapon(player, weapons);
			player.PlayMotionIdle();
			// 重力は不意に落下するので無効化
			player.IsGravity = false;

			player.baseData = new InGameManager.Data();
			player.baseData.questData = new StageObject.QuestData();
			player.Hp = player.MaxHp = JUDGE_CUTIN_PREFAB_TYPE;
			player.TeamID = 0;
		}
		return player;
	}

	/// <summary>
	/// Pops the town carpenter.
	/// </summary>
	/// <returns>The town carpenter.</returns>
	public Character PopTownCarpenter(Vector3 popPosition, Quaternion popRotation)
	{
		// The monster id is fixed at 80. The model id also starts at 80 and is replaced by the
		// town's townCarpenterModelId when that value is positive.
		int monsterId = 80;
		int modelId = 80;
		//除霊の結果、大工モデルIDがあれば、それを代わりに装備
		if (0 < Singleton<GlobalDataManager>.I.m_Player.town.townCarpenterModelId)
		{
			modelId = Singleton<GlobalDataManager>.I.m_Player.town.townCarpenterModelId;
		}

		string monsterPath = AssetModel.Monster.GetAssetPath(modelId);

		// インスタンス化
		GameObject prefab = Singleton<ResourceManager>.I.Load(monsterPath) as GameObject;
		// The loaded object is cast to GameObject and instantiated at the given position and
		// rotation.
		var go = Instantiate(prefab, popPosition, popRotation) as GameObject;


		// If AddMonsterComponent returns null, the method returns null.
		Monster monster = this.AddMonsterComponent(go, monsterId);
		if (null == monster)
		{
			return null;
		}

		// Motions are set up with modelId passed for both id arguments.
		SetupMonsterMotion(go, modelId, modelId, false);
		monster.IsTargetable = true;
		monster.MonsterId = monsterId;
		monster.MonsterType = QuestGenerateModel.Stage.EnemyParam.GetMonsterType(monsterId);
		monster.ModelId = modelId;
		// The model id is split into a type, (modelId / 10) % 1000, and a subtype, the last digit.
		// For 12345 that gives 234 and 5; the default 80 gives type 8 and subtype 0.
		monster.ModelType = (modelId / 10) % 1000;
		monster.ModelSubType = modelId % 10;

		monster.baseScale = MonsterBaseScale;
		monster.TargetRotate = popRotation;
		monster.Hp = monster.MaxHp = JUDGE_CUTIN_PREFAB_TYPE;

		SetupShaderToChara(monster);
		this.AddCharacter(monster);
		// The monster is registered with AddCharacter and gets DePopCharacter as its
		// DepopCharacter delegate.
		monster.DepopCharacter = this.DePopCharacter;

		monster.myTransform.parent = FriendRootTransform;
		// Scale is MonsterBaseScale on each axis, the same value stored in baseScale.
		monster.myTransform.localScale = Vector3.one * MonsterBaseScale;
		monster.gameObject.layer = LayerMask.NameToLayer("Friend");

		return monster;
	}

	/// <summary>
	/// タウンのキャラクターを出現させる.
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="popPosition">Pop position.</param>
	/// <param name="popRotation">Pop rotation.</param>
	/// <returns>The town character.</returns>
	public TownCharacter PopTownCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation)
	{
		// Town characters use the Town scene prefab; a missing prefab returns null before anything
		// is instantiated.
		UnityEngine.Object prefab = LoadPlayerPrefab(unit.Card.GetModelId(), CardModel.Param.JobStyleScene.Town);
		if (null == prefab)
		{
			return null;
		}
		var go = Instantiate(prefab, popPosition, popRotation) as GameObject;
		// SetupPlayerCharacterController runs on the new instance before TownCharacter is added.
		SetupPlayerCharacterController(go);
		TownCharacter player = go.AddComponent<TownCharacter>();
		SetupShaderToChara(player);
		player.IsTargetable = true;
		player.baseData = new InGameManager.Data();
		player.baseData.questData = new StageObject.QuestData();
		player.Hp = player.MaxHp = JUDGE_CUTIN_PREFAB_TYPE;
		player.TeamID = 0;
		player.jobStyleScene = CardModel.Param.JobStyleScene.Town;

		player.myTransform.parent = FriendRootTransform;
		go.transform.localScale = Vector3.one;
		go.layer = LayerMask.NameToLayer("Friend");

		this.AddCharacter(player);
		player.DepopCharacter = this.DePopCharacter;

		// Parameters are set from the unit after registration, and motionType then comes from the
		// card before the town animations are attached.
		player.SetupParameterFromUnitModel(unit);
		if (unit != null && unit.Card != null)
		{
			player.motionType = unit.Card.motionType;
		}
		this.AttachPlayerAnimationTown(player);
		player.PlayMotionIdle();

		return player;
	}

	public Player PopAreaCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// Delegates to PopOutGameCharacter with the area animation attacher, the Area scene and
		// true.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationArea, CardModel.Param.JobStyleScene.Area, true);
	}
	public Player PopAreaWalkCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// A null unit or card gives null before any prefab is loaded.
		if (unit == null || unit.Card == null)
		{
			return null;
		}
		UnityEngine.Object prefab = LoadPlayerPrefab(unit.Card.GetModelId(), CardModel.Param.JobStyleScene.Area);
		if (null == prefab)
		{
			return null;
		}
		var go = Instantiate(prefab, popPosition, popRotation) as GameObject;
		SetupPlayerCharacterController(go);
		// SetLayerInChildren applies the layer across the hierarchy, and go.layer below sets the
		// root to it again.
		Util.SetLayerInChildren(go.transform, layer);

		Player player = go.AddComponent<Player>();
		SetupShaderToChara(player);
		// Id初期化
		player.SetupParameterFromUnitModel(unit);
		// The HitForOtherChara child is switched off for area walkers.
		player.transform.FindChild("HitForOtherChara").gameObject.SetActive(false);

		player.IsTargetable = true;
		player.baseData = new InGameManager.Data();
		player.baseData.questData = new StageObject.QuestData();
		player.Hp = player.MaxHp = JUDGE_CUTIN_PREFAB_TYPE;
		player.TeamID = 0;
		player.jobStyleScene = CardModel.Param.JobStyleScene.Area;

		player.myTransform.parent = FriendRootTransform;
		// Player.Awake(test)でPlayerのscaleを1にしていたため、戻しておく
		go.transform.localScale = Vector3.one;
		go.layer = layer;

		player.DepopCharacter = this.DePopCharacter;

		player.motionType = unit.Card.motionType;
		AttachPlayerAnimationArea(player);
		player.PlayMotionIdle();

		// area では重力ONだが、負担を減らすため、坂以外の重力はＯｆｆ（あとで使用する）
		player.characterController.enabled = false;

		// The character is registered with AddCharacter only at the end, after all setup.
		this.AddCharacter(player);

		return player;
	}

}
