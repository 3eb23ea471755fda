/*
 * Keeps the in-game character roster and answers questions about it: friends without the own
 * character, valid friends, helpers, reserve candidates, summonable players and boss ownership in
 * co-op. The queries read shared fields of this partial class (myChara, userPlayers, helper,
 * helpers, SummonPlayer, actingActionSkillPlayers), and several go back through the singleton
 * instance rather than this. Boss setup decides which client drives a monster and adds the sync
 * components for it. The animation half fills a Player's Animation component with clips.
 * AddAnimationComponent clears previously tracked clips first, so a full rebuild must start with
 * it before any AddAnimationClip calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// 味方とか敵とかのキャラを管理するクラス
/// </summary>
public partial class CharacterManager : Singleton<CharacterManager>
{
	//========================================================================================
	#region パブリック関数
	//========================================================================================

	/// <summary>フレンドだけど、自分を除いたキャラクターを取得</summary>
	public List<Character> GetFriendsWithoutMyChara()
	{
		// Compares by reference against myChara. When myChara is null, every non-null friend is
		// kept.
		List<Character> ret = new List<Character>();

		foreach (var p in GetFriends())
		{
			if (p != myChara)
			{
				ret.Add(p);
			}
		}

		return ret;
	}

	/// <summary>UserPlayersの配列番号取得</summary>
	public int GetUserPlayerIndex(Player player)
	{
		// Linear search by reference equality. Returns -1 when the player is not in userPlayers;
		// the count is read once, so the list must not change during the loop.
		int max = userPlayers.Count;
		for (int i = 0; i < max; i++)
		{
			if (userPlayers[i] == player)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>プレイヤー取得</summary>
	public Player GetPlayer(int index)
	{
		// An index at or past the end yields null instead of an exception. Only the upper bound is
		// checked here.
		if (index >= userPlayers.Count)
		{
			return null;
		}
		return (Player)userPlayers[index];
	}

	/// <summary>仲間キャラクター候補リスト</summary>
	public List<Character> SearchValidFriends()
	{
		List<Character> result = new List<Character>();
		// 未ログインなどはnullなので注意
		if (myChara == null)
		{
			return result;
		}

		// The relationship is judged from myChara's side, so the result depends on who the local
		// character is.
		List<Character> charas = GetValidCharas();
		for (int i = 0; i < charas.Count; ++i)
		{
			Character chara = charas[i];
			if (chara != null && myChara.IsMatchedRerationShip(chara, Relationship.Type.Friend))
			{
				result.Add(chara);
			}
		}

		return result;
	}

	/// <summary>すべてのエネミーを殺す</summary>
	public void KillAllEnemies()
	{
		// Only enemies that carry stageEnemyData are killed; other entries in the enemy list are
		// left alone. HP is forced to 0 before Death is called, so Death runs with a zero-HP
		// character.
		List<Character> enemies = GetEnemies();
		foreach (Character enemy in enemies)
		{
			{
				if (enemy == null) continue;
			}
			if (enemy.stageEnemyData != null)
			{
				enemy.Hp = 0;
				enemy.Death(-1, null);
			}
		}
	}

	public void DestroyFriends()
	{
		// Only friends that are Player instances receive Death; other Character types in the
		// friend list stay untouched. Unlike KillAllEnemies, HP is not set to 0 first.
		List<Character> complist = Singleton<CharacterManager>.I.GetFriends();
		foreach (Character comp in complist)
		{
			Player p = comp as Player;
			if (p != null)
			{
				p.Death(-1, null);
			}
		}
	}

	/// <summary>アクションデータをロードする</summary>
	public UnityEngine.Object LoadAction(string name)
	{
		// The asset path is the bundle name, a slash, the name and ".asset"; for example, name
		// "Sword" gives "Action/Sword.asset". Without asset bundles the raw object is returned. In
		// bundle mode the result is cast with as ActionObjectTable, so an asset of another type
		// comes back as null.
		string assetBundleName = "Action";
		// パスを作る
		string assetName = assetBundleName + "/" + name + ".asset";
		if (!NetworkManager.UseAssetBundle)
		{
			// AssetBundle使わない設定ならResourceManagerから直接ロード
			return Singleton<ResourceManager>.I.Load(assetName);
		}
		AssetModel assetModel = Singleton<ResourceManager>.I.GetAssetModel(assetBundleName);
		return assetModel.assetBundle.Load(assetName) as ActionObjectTable;
	}

	//==================================================================================
	/// <summary>ボス共闘時のセットアップ</summary>
	//==================================================================================
	bool SetupBossCoopParameters(Monster monster)
	{
		// Returns true when this client owns the boss and so is the one that starts its death
		// handling. The owner gets a BossStateContext and ORIGINAL mode, plus position and hate
		// emitters with intervals 3.0 and 10.0. Other clients get a NetworkController, a plain
		// StateContext and either PUPPET or MIRROR mode. Each call adds new components, so calling
		// it twice on one monster leaves duplicates.
		bool isIniterOfDeath = true;
		// A summoned boss follows its summoner: ownership goes to the client where the summoner is
		// original or standalone, not to the room owner.
		if (monster.IsUsing)
		{
			//召喚型ボスは召喚者の位置によって“死亡フォロー”の送信権が変わる
			if (IsOriginalPlayer(monster.SummonsOwner))
			{
				//☆☆送信者☆☆
				monster.StateContext = new BossStateContext();
				monster.CoopMode = StageObject.CoopModeType.ORIGINAL;
				var positionEmitter = monster.gameObject.AddComponent<SyncPositionEventEmitter>();
				positionEmitter.EmissionInterval = 3.0f;
				var hateEmitter = monster.gameObject.AddComponent<SyncHateEventEmitter>();
				hateEmitter.EmissionInterval = 10.0f;
				isIniterOfDeath = true;
			}
			else
			{
				//☆☆不一致受信者☆☆
				monster.gameObject.AddComponent<NetworkController>();
				monster.StateContext = new StateContext<Monster>();
				monster.CoopMode = StageObject.CoopModeType.PUPPET;
				isIniterOfDeath = false;
			}
		}
		else
		{
			// A non-summoned boss is owned by the room owner. Every other client mirrors it.
			if (CoopManager.I.IsRoomOwner())
			{
				//★★送信者★★
				monster.StateContext = new BossStateContext();
				monster.CoopMode = StageObject.CoopModeType.ORIGINAL;
				var positionEmitter = monster.gameObject.AddComponent<SyncPositionEventEmitter>();
				positionEmitter.EmissionInterval = 3.0f;
				var hateEmitter = monster.gameObject.AddComponent<SyncHateEventEmitter>();
				hateEmitter.EmissionInterval = 10.0f;
				isIniterOfDeath = true;
			}
			else
			{
				//☆☆受信者☆☆
				monster.gameObject.AddComponent<NetworkController>();
				monster.StateContext = new StateContext<Monster>();
				// MIRROR is used for ordinary bosses on non-owner clients, while PUPPET is
				// reserved for summoned bosses whose summoner lives on another client.
				monster.CoopMode = StageObject.CoopModeType.MIRROR;
				isIniterOfDeath = false;
			}
		}

		//stateをセットする
		monster.StateContext.SetState(new CharacterStateIdle(monster), true);

		// Every branch above assigned StateContext, so the idle state set just before this always
		// has a context to go into.
		return isIniterOfDeath;
	}

	/// <summary>レイドボスか判定する</summary>
	public bool IsRaidBoss(Character chara)
	{
		// Each link in the chain is null-checked, so a character without stage enemy data is
		// simply not a raid boss.
		if (chara == null) return false;
		if (chara.stageEnemyData == null || chara.stageEnemyData.data == null) return false;
		return chara.stageEnemyData.data.IsRaidBoss();
	}

	/// <summary>ヘルパーか判定する</summary>
	public bool IsHelper(Character chara)
	{
		// Returns false, instead of touching the singleton, when the manager is not alive.
		// IsNotNullHelper must pass before CheckHelper is consulted.
		if (!Singleton<CharacterManager>.IsValid())
		{
			return false;
		}

		if (Singleton<CharacterManager>.I.IsNotNullHelper() && Singleton<CharacterManager>.I.CheckHelper(chara))
		{
			return true;
		}

		return false;
	}

	/// <summary>ヘルパーがいるか判定</summary>
	public bool IsNotNullHelper()
	{
		// In all-NPC mode several helpers can exist, so the list is scanned for any non-null
		// entry. Otherwise the single helper field or the summon player counts, which means a
		// summon player alone makes this true.
		if (Singleton<InGameManager>.I.IsAllNpcMode())
		{
			bool result = false;
			foreach (var character in helpers)
			{
				if (character != null)
				{
					result = true;
					break;
				}
			}

			return result;
		}
		else
		{
			return helper != null || SummonPlayer != null;
		}
	}

	/// <summary>ヘルパーか判定</summary>
	public bool CheckHelper(Character chara)
	{
		// Same split as IsNotNullHelper: membership in the helpers list in all-NPC mode, otherwise
		// a match with either helper or SummonPlayer. The summon player is therefore treated as a
		// helper outside all-NPC mode.
		if (Singleton<InGameManager>.I.IsAllNpcMode())
		{
			bool result = false;
			foreach(var character in helpers)
			{
				if(character == chara)
				{
					result = true;
					break;
				}
			}

			return result;
		}
		else
		{
			return helper == chara || SummonPlayer == chara;
		}
	}

	/// <summary>
	/// 控えメンバーが使用可能かどうか判定する
	/// </summary>
	public bool CheckReserve(Character owner, Character checkChara, bool deadCheck = true)
	{
		// AIバトル時は常に使用不可
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsAllPlayableModeAI())
		{
			// Checks run cheapest first and any failure rejects: AI battle, null, the owner
			// itself, dead (skipped when deadCheck is false), enemy, helper, unable to act, and
			// active auto-support skill.
			return false;
		}

		if (checkChara == null) return false;
		if (owner == checkChara) return false;

		if (deadCheck)
		{
			if (checkChara.IsDead()) return false;
		}

		//敵キャラクターは控えメンバーでは無い
		if (checkChara.IsEnemy()) return false;

		// ヘルパーは控えに選択できない
		if (IsHelper(checkChara)) return false;

		//控えキャラクターが使用できない場合
		if (checkChara.IsPredactionUnableAct()) return false;

		//控えキャラクターが助太刀スキル効果を持っている場合
		if (checkChara.IsAutoSupportSkillActive) return false;

		return true;
	}

    /// <summary>
    /// 挿し替えによるオーバーフロー回復の対象とできるかどうかを判定する
    /// </summary>
    public bool IsEnableOverFlowHeal(Player checkChara)
    {
        // Like CheckReserve but takes no account of the game mode or helper status. It also
        // rejects characters whose GameObject is inactive in the hierarchy.
        if (checkChara == null) return false;
        if (checkChara.IsDead()) return false;

        //敵キャラクターは控えメンバーでは無い
        if (checkChara.IsEnemy()) return false;

        // 画面に映っていないので手動での指示になるオーバーフロー回復の対象にはしない
        if (!checkChara.gameObject.activeInHierarchy) return false;

        return true;
    }

	/// <summary>
	/// True when this client controls the object, either as its original or in standalone play. The
	/// argument must not be null, because its properties are read directly.
	/// </summary>
	public bool IsOriginalPlayer(StageObject player)
	{
		return player.IsOriginal || player.IsStandalone;
	}

	public bool IsOriginalPlayer(int stageObjectId)
	{
		// The id must resolve to an existing stage object, since the result is passed straight to
		// the overload that reads its properties.
		var player = Singleton<StageManager>.I.GetStageObject(stageObjectId);
		return IsOriginalPlayer(player);
	}

	/// <summary>アビリティスキル実行中キャラクター追加</summary>
	public void AddActingActionSkillPlayer(Character chara, int skillId)
	{
		// Nothing is recorded unless IsActionSkill accepts the pair. The Contains check keeps each
		// character in the list at most once, so the list behaves as a set.
		if (IsActionSkill(chara, skillId) == false)
		{
			return;
		}

		if (!actingActionSkillPlayers.Contains(chara))
		{
			actingActionSkillPlayers.Add(chara);
		}
	}

	/// <summary>アビリティスキル実行中キャラクター削除</summary>
	public void RemoveActingActionPlayer(Character chara, int skillId)
	{
		// Removal uses the same IsActionSkill gate as adding. A skill id that would not have been
		// added is therefore never removed either.
		if (IsActionSkill(chara, skillId) == false)
		{
			return;
		}

		if (actingActionSkillPlayers.Contains(chara))
		{
			actingActionSkillPlayers.Remove(chara);
		}
	}

	/// <summary>アビリティスキル判定</summary>
	bool IsActionSkill(Character chara, int skillId)
	{
		// スキルが発動したキャラクターがボスの場合はアビリティスキル扱い
		if (InGameUtility.IsActionSkill(skillId) || chara.IsEnemy())
		{
			// Any skill used by an enemy counts, whatever its id. For other characters the id
			// decides.
			return true;
		}

		return false;
	}

	/// <summary>プレハブからロードしてシーン上にキャラクターを登録する、ただしレベルが合ってなくても名前で決め打ち</summary>
	public void LoadAndCreateDirectCharacter(List<UnitModel.Param> units, int layer, Action<Player[]> onComplete)
	{
		// Runs as a coroutine on this component. onComplete fires only after loading and creation
		// have finished, never synchronously.
		StartCoroutine(_LoadAndCreateDirectCharacter(units, layer, onComplete));
	}

	IEnumerator _LoadAndCreateDirectCharacter(List<UnitModel.Param> units, int layer, Action<Player[]> onComplete)
	{
		// Waits until all units are loaded, then one end-of-frame, before any character is
		// created.
		yield return StartCoroutine(CharacterManager.I.LoadUnitsForDirect(units));

		yield return new WaitForEndOfFrame();

		List<Player> players = new List<Player>();

		// 一人ずつ生成
		for (int i = 0; i < units.Count; i++)
		{
			UnitModel.Param unit = units[i];

			// キャラを生成する
			Player player = CharacterManager.I.PopOutGameCharacter(unit, Vector3.zero, Quaternion.identity, layer, null, CardModel.Param.JobStyleScene.Portal, false);

			// Units whose creation returned null are dropped, so the array passed to onComplete
			// can be shorter than units, and its indices need not match.
			if (player != null)
			{
				// 消滅時のメソッドを追加する
				player.DepopCharacter += DePopCharacter;

				players.Add(player);
			}
		}

		Util.SafeInvoke<Player[]>(onComplete, players.ToArray());
	}

	/// <summary>召喚者か判定</summary>
	public bool IsSummonPlayer(Character chara)
	{
		// The explicit null check keeps a null chara from matching while no summon player exists.
		if (SummonPlayer == null)
		{
			return false;
		}
		return SummonPlayer == chara;
	}

	/// <summary>生きてて控えのメンバーリストを返す、自分は除く</summary>
	public List<Character> GetAliveReservedFriends()
	{
		// The dead check comes first, then the own character is removed. The result keeps the
		// order of GetFriends.
		List<Character> result = new List<Character>();
		foreach (Character chara in GetFriends())
		{
			// 戦闘不能ならスルー
			if (chara.IsDead())
			{
				continue;
			}

			// 自分自身は除く
			if (chara == myChara)
			{
				continue;
			}

			result.Add(chara);
		}
		return result;
	}

	/// <summary>呼び出せる召喚プレイヤーキャラクター</summary>
	public List<Player> GetEnableSummonPlayers()
	{
		// Each gate below returns an empty list: not in the playing state, co-op, all-NPC,
		// all-playable, all-AI, domination, or respawn type 1 on the current generated quest.
		List<Player> result = new List<Player>();

        // プレイ中の状態でなければ使用不可
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return result;
        }

		// 協力プレイ時は召喚できない
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			return result;
		}

		// 全員NPCなら、召喚できない
		if (Singleton<InGameManager>.I.IsAllNpcMode())
		{
			return result;
		}

		// 全員プレイアブルなら、召喚できない
		if (Singleton<InGameManager>.I.IsAllPlayableMode())
		{
			return result;
		}

		// 全員AIは、召喚できない
		if (Singleton<InGameManager>.I.IsAllPlayableModeAI())
		{
			return result;
		}

		// ドミネーションクエストの場合、召喚できない
		if (Singleton<InGameManager>.I.IsDominationMode())
		{
			return result;
		}

		// 特定のリスポーン種別のクエストの場合、召喚できない
		if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest != null)
		{
			int respawnType = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.respawnType;
			if (respawnType == 1)
			{
				return result;
			}
		}

		// 戦闘不能以外を取得
		List<Character> reserveFriends = GetAliveReservedFriends();

		// Only alive non-self Players pass. They must also not be helpers (except the current
		// summon player), must be able to act, and must have at least one summon AI entry for
		// their card.
		foreach (Character chara in reserveFriends)
		{
			// プレイヤーのみ
			Player player = chara as Player;
			if (player == null)
			{
				continue;
			}

			// ヘルパーの場合は召喚できない
			if (IsHelper(player) && SummonPlayer != player)
			{
				continue;
			}

			// 行動不能な場合は召喚できない
			if (player.IsPredactionUnableAct())
			{
				continue;
			}

			// プレイヤーのAI情報が無い場合は召喚できない
			List<QuestGenerateModel.PlayableAIInfo> infoList = Singleton<InGameManager>.I.LookUpSummonPlayerAIInfoList(player.unit.Card);
			if (infoList.Count <= 0)
			{
				continue;
			}

			// 条件が揃っていれば、召喚できる
			result.Add(player);
		}

		// 作成順にソート
		result.Sort(delegate(Player a, Player b) {
			// Ascending by slot number. For example, slots 3 and 1 compare as 3 - 1 = 2, so slot 1
			// sorts first.
			return a.PlayerSlotNo - b.PlayerSlotNo;
		});

		return result;
	}

	/// <summary>すべてのエネミーのHateMapから、targetを削除する</summary>
	public void RemoveFromHateMapOfAllEnemies(StageObject target)
	{
		// The count is read once, so enemies added during the loop are not visited.
		List<Character> enemyCharaList = GetEnemies();

		int enemyNum = enemyCharaList.Count;
		for (int i = 0; i < enemyNum; ++i)
		{
			enemyCharaList[i].RemoveFromHateMap(target);
		}
	}



	//========================================================================================
	#region アニメーション関連
	//========================================================================================
	void AddAnimationComponent( Player p )
	{
		// An existing component is reused: every clip recorded in animationNames is removed and
		// the record cleared, so re-attaching does not pile up clips. Clips not in that record
		// stay on the component. A missing component is added fresh.
		Animation a = p.gameObject.GetComponent<Animation>();
        if (a != null)
        {
            foreach (string animationName in p.animationNames)
            {
                a.RemoveClip(animationName);
            }
            p.animationNames.Clear();
        }
        else
        {
            a = p.gameObject.AddComponent<Animation>();
        }
    }

	// カリスマスキルのアニメーション設定
	void AttachPlayerCharismaSkillAnimation(Player player, int baseSkillId)
	{
		// Both skill ids must exist in ActionSkillTable. The base skill must charge into
		// changeSkillId, and that target must be a charisma skill. The clips registered are the
		// charge target's, not the base skill's.
		if (!ActionSkillTable.Datas.ContainsKey(baseSkillId)) return;
		var skillData = ActionSkillTable.Datas[baseSkillId];
		if (!skillData.IsChangeSkillCharge())
		{
			// チャージ先スキルが無いスキルならばスルー
			return;
		}
		int chargeSkillId = skillData.changeSkillId;
		if (!ActionSkillTable.Datas.ContainsKey(chargeSkillId)) return;
		var chargeSkillData = ActionSkillTable.Datas[chargeSkillId];
		if (!chargeSkillData.IsCharismaSkill)
		{
			// カリスマスキルでななければスルー
			return;
		}
		// カリスマスキルのチャージスキルのアニメーションをセット。
		SetActionSkillAnimationClip(player, chargeSkillId);
	}

	// 装備中スキルのアニメーションを登録
	public void AttachPlayerAnimation(Player player, int comboNum)
	{
		// Uses weapon sub type 0 for every motion. The component is reset before the weapon check,
		// so a player without a weapon ends up with its tracked clips removed and none added.
		AddAnimationComponent(player);

		if (player.EquipWeapon == null)
		{
			return;
		}

		//武器共通のアニメーション
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetDamageMotion(0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetBlastMotion(0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetDeathMotion(0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetStuneMotion(0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetWalkMotion(0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRunMotion(0, player.jobStyleScene)));
		string dashMotion = player.unit.GetDashMotion(0, player.jobStyleScene);
		// The dash motion is optional; an empty or null name is skipped instead of being loaded.
		if (!string.IsNullOrEmpty(dashMotion))
		{
			player.AddAnimationClip(LoadCharacterAnimation(dashMotion));
		}
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetWakeMotion(0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetStepInMotion(0, player.jobStyleScene)));

		if(player.rollingActionId != 0)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRollingMotion(0, player.jobStyleScene, player.rollingActionId)));
		}else
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRollingMotion(0, player.jobStyleScene, 0)));
		}

		
		// Action animations are added after the common motions and before the action-id and skill
		// clip lists.
		AddAllActionAnimation(player);

		// These names resolve to action ids whose clips come back as a list, so each one can add
		// several clips.
		SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetChangeAppearActionName(0, player.jobStyleScene), 0));
		SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetChangeReturnActionName(0, player.jobStyleScene), 0));
		SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetWinActionName(0, player.jobStyleScene), 0));


		//通常チャージアニメ
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetSkillChargeMotion(0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetSkillChargeWalkMotion(0, player.jobStyleScene)));

		//通常チャージアクションスキル2(ライン取り)アニメ
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetSkillCharge2Motion(0, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetSkillChargeWalk2Motion(0, player.jobStyleScene)));

		// The skill ids are passed on as they are. SetActionSkillAnimationClip drops any negative
		// id, so unset slots can hold a negative value.
		if (player.unit != null && player.unit.Card != null)
		{
			//アビリティスキル登録
			SetActionSkillAnimationClip(player, (int)player.unit.Card.asId1);
			SetActionSkillAnimationClip(player, (int)player.unit.Card.asId2);
			//アビリティスキル登録
			SetActionSkillAnimationClip(player, (int)player.unit.Card.asExtId1);
			SetActionSkillAnimationClip(player, (int)player.unit.Card.asExtId2);

			SetActionSkillAnimationClip(player, player.unit.Card.advancedJobInfo.startUpSkillId);

			// カリスマスキルのアニメーション設定
			AttachPlayerCharismaSkillAnimation(player, (int)player.unit.Card.asId1);
			AttachPlayerCharismaSkillAnimation(player, (int)player.unit.Card.asId2);

		}

		if (player.unit != null && player.unit.Weapon != null)
		{
			// Only weapon skills whose type is 1 register animation clips; other types are
			// skipped.
			if (player.unit.Weapon.wsType1 == 1)
			{
				SetActionSkillAnimationClip(player, player.unit.Weapon.wsId1);
			}

			if (player.unit.Weapon.wsType2 == 1)
			{
				SetActionSkillAnimationClip(player, player.unit.Weapon.wsId2);
			}

			if (player.unit.Weapon.wsType3 == 1)
			{
				SetActionSkillAnimationClip(player, (int)player.unit.Weapon.wsId3);
			}

			if (player.unit.Weapon.wsType4 == 1)
			{
				SetActionSkillAnimationClip(player, (int)player.unit.Weapon.wsId4);
			}
		}

		//感情アニメーションの登録
		AttachPlayerEmotionAnime(player, 0);
	}

	void AddAnimationClipBySpecialAction(Player player)
	{
		// Nothing happens when the player has no extend data. Each listed special attack type adds
		// its clips: Parry adds a waiting motion, ComboDerive adds idle and walk. Other types add
		// nothing, and a type listed twice loads its clips twice.
		var skillData = player.GetExtendData();
		if (skillData == null) return;

		for (int i = 0; i < skillData.skill.specialAttackType.Count; i++)
		{
			var specialActionType = (Refer.SpecialActionType)skillData.skill.specialAttackType[i];
			switch (specialActionType)
			{
				// パリィアニメの登録
				case Refer.SpecialActionType.Parry:
					player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetParryWaitingMotion(0, player.jobStyleScene, false)));
					break;
				case Refer.SpecialActionType.ComboDerive:
					player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetComboDeriveIdleMotion(player.jobStyleScene)));
					player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetComboDeriveWalkMotion(player.jobStyleScene)));
					break;
				default:
					break;
			}
		}
	}

	// アニメーションクリップの設定
	void SetAnimationClip(Player player, List<AnimationClip> clips )
	{
		foreach( AnimationClip clip in clips )
		{
			player.AddAnimationClip(clip);	
		}
	}

	// アクションスキルを登録する
	void SetActionSkillAnimationClip( Player player, int skillId )
	{
		// Negative ids are skipped, but 0 is still looked up. For example, -1 adds nothing while 0
		// loads whatever skill 0 yields.
		if( skillId >= 0 )
		{
			List<AnimationClip> l = LoadAnimationClipsFromSkillId( skillId );
			SetAnimationClip( player, l );
		}
	}

    /// <summary>
    /// Resets the component once, then loads the full set for sub type 0. When the card has a valid
    /// weapon sub type, it loads the set again for that sub type on top. Action animations are
    /// added once at the end.
    /// </summary>
    public void AttachPlayerAnimationInGame( Player player, int comboNum )
	{
		AddAnimationComponent( player );

		AttachPlayerAnimationInGame( player, comboNum, 0 );

		//メイン武器種と装備武器種が異なる場合は装備武器種の攻撃アニメも設定する
		if (!player.unit.Card.IsInvalidWeaponSubType)
			{
			AttachPlayerAnimationInGame(player, comboNum, player.unit.Card.WeaponSubType);
			}

		AddAllActionAnimation(player);
	}

	/// <summary>インゲームアニメーション設定</summary>
	public void AttachPlayerAnimationInGame( Player player, int comboNum, int weaponSubType)
	{
		//武器未装備
		if (player.EquipWeapon == null)
		{
			// This overload does not reset the Animation component. Callers must run
			// AddAnimationComponent first, or clips from earlier calls stay in place.
			return;
		}

		//武器共通のアニメーション
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetDamageMotion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetBlastMotion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetDeathMotion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetStuneMotion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetWalkMotion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRunMotion(weaponSubType, player.jobStyleScene)));
		string dashMotion = player.unit.GetDashMotion(weaponSubType, player.jobStyleScene);
		if (!string.IsNullOrEmpty(dashMotion))
		{
			player.AddAnimationClip(LoadCharacterAnimation(dashMotion));
		}

		// 起き上がりアニメーション
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetWakeMotion(weaponSubType, player.jobStyleScene)));

		if (player.rollingActionId != 0)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRollingMotion(weaponSubType, player.jobStyleScene, player.rollingActionId)));
		}
		else
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRollingMotion(weaponSubType, player.jobStyleScene, 0)));
		}

		// 大砲絡みのアニメーションの読み込み
		if (Singleton<InGameManager>.I.existCannonWarp)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetCanonStartMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCanonLoopMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCanonEndMotion(weaponSubType, player.jobStyleScene)));
		}
		// 大砲絡みのアニメーションの読み込み
		if (Singleton<InGameManager>.I.existJetCannon)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetCanonStartMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetJetCanonLoopMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCanonEndMotion(weaponSubType,player.jobStyleScene)));
		}
		// ジャンプワープのアニメーションの読み込み
		if (Singleton<InGameManager>.I.existJumpWarp)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetJumpStartMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetJumpLoopMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetJumpEndMotion(weaponSubType, player.jobStyleScene)));
		}
		// 温泉関連
		if (Singleton<InGameManager>.I.existHotSprings)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetSpaInMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetSpaLoopMotion(weaponSubType, player.jobStyleScene)));
		}
		// 乗る関連
		if (Singleton<InGameManager>.I.existCarrying)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCarryIdleMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCarryWalkMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCarryRunMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCarryLeaveMotion(weaponSubType, player.jobStyleScene)));
		}
		if (Singleton<InGameManager>.I.existMountableBallista)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableBallistaIdleMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableBallistaPullMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableBallistaShootMotion(weaponSubType, player.jobStyleScene)));
		}
		if (Singleton<InGameManager>.I.existMountableCar)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableCarIdleMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableCarRunMotion(weaponSubType, player.jobStyleScene)));
		}
		if (Singleton<InGameManager>.I.existMountableFloatRing)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableFloatRingIdleMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableFloatRingRunMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableObjectJumpMotion(weaponSubType, player.jobStyleScene)));
		}
		if (Singleton<InGameManager>.I.existMountableBoat)
		{
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableBoatIdleMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableBoatRunMotion(weaponSubType, player.jobStyleScene)));
			player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetMountableBoatJumpMotion(weaponSubType, player.jobStyleScene)));
		}

		// Five clips are loaded per carrying style change id. For example, two ids add ten clips.
		if (Singleton<InGameManager>.I.CarryingStyleChangeIds.Count > 0)
		{
			for (int i = 0; i < Singleton<InGameManager>.I.CarryingStyleChangeIds.Count; i++)
			{
				int styleChangeId = Singleton<InGameManager>.I.CarryingStyleChangeIds[i];
				player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCarryStyleChangeIdleMotion(styleChangeId, player.jobStyleScene)));
				player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCarryStyleChangeWalkMotion(styleChangeId, player.jobStyleScene)));
				player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCarryStyleChangeRunMotion(styleChangeId, player.jobStyleScene)));
				player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCarryStyleChangeChargeMotion(styleChangeId, player.jobStyleScene)));
				player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetCarryStyleChangeChargeWalkMotion(styleChangeId, player.jobStyleScene)));
			}
		}

		//アドベンチャーモードスキルを登録する
		AttachPlayerAdventureSkillAnime(player, player.jobStyleScene);

		//通常チャージアニメ
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetChargeIdleMotion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetChargeWalkMotion(weaponSubType, player.jobStyleScene)));

		//通常チャージアクションスキル2(ライン取り)アニメ
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetChargeIdle2Motion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetChargeWalk2Motion(weaponSubType, player.jobStyleScene)));

		SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetChangeAppearActionName(weaponSubType, player.jobStyleScene), 0));
		SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetChangeReturnActionName(weaponSubType, player.jobStyleScene), 0));
		// The win action uses the card's WeaponSubType rather than the weaponSubType parameter, so
		// every pass loads the same win action.
		SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetWinActionName(player.unit.Card.WeaponSubType, player.jobStyleScene), 0));

		//スキルチャージアニメ
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetSkillChargeMotion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetSkillChargeWalkMotion(weaponSubType, player.jobStyleScene)));

		//スキルチャージ2(ライン取り)アニメ
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetSkillCharge2Motion(weaponSubType, player.jobStyleScene)));
		player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetSkillChargeWalk2Motion(weaponSubType, player.jobStyleScene)));

		//パッシブスキルのモーション取得

		var anime = player.unit.GetPassiveSkillMotion(false);
		// Passive skill motions are requested with false and loaded one by one.
		foreach (var s in anime)
		{
			player.AddAnimationClip(LoadCharacterAnimation(s));
		}

		// Runs on every pass of this overload, so when a valid sub type causes a second pass, the
		// special-action clips are added twice.
		AddAnimationClipBySpecialAction(player);
	}

	#endregion

	#endregion // パブリック関数
}
