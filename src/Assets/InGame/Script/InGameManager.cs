/*
 * Runs the in-game scene: Start is a coroutine that creates the child managers, sets team colors
 * and builds the data tables from the current generated quest, then loads stage maps, units,
 * sounds, action images and camera paths before it turns on updating. If any table source is null
 * it switches to the Fatal out-game scene and stops, so isUpdate stays false and Update does
 * nothing. The other public methods give or remove rule and place-effect statuses on non-enemy
 * characters, heal SP, report skill recast timing and decide whether the rune drive can be used.
 * OnDestroy restores the time scale and destroys helper objects before the base teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public partial class InGameManager : Singleton<InGameManager>
{
	/// <summary>
	/// Returns the index of player in players by counting the entries before the match. If nothing
	/// matches it returns the full count, one past the last slot: with three players, the third
	/// gives 2 and an unknown player gives 3.
	/// </summary>
	public int GetPlayerSlotNo(Player player)
    {
        int result = 0;
        foreach(var elem in players)
        {
            if(elem == player)
            {
                break;
            }
            result++;
        }
        return result;
    }

    void PreCacheStageObject()
    {
        // Tutorials pre-cache 10 of each pooled item, sphere and life UI, and other quests
        // pre-cache 30. The log, hit effect and damage font below use fixed counts either way.
        int preCacheNum = Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() ? 10 : 30;
    
        //アイテム
        Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/coins") as GameObject, preCacheNum);
        Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/soul") as GameObject, preCacheNum);
        Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/cards") as GameObject, preCacheNum);

        //回復ボール
        Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/SphereSP") as GameObject, preCacheNum);
        Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/SphereHP") as GameObject, preCacheNum);

        //プレイヤーのHP表示
        Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("UI/Prefabs/UI_Life") as GameObject, preCacheNum);

        //ログ
        Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("UI/Prefabs/UI_EventLog") as GameObject, 10);

        //キャラクターのヒットエフェクト
        Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Character/Prefabs/CharacterHit") as GameObject, 15);

        //ダメージフォント
        Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Common/Prefabs/DamageFont") as GameObject, 5);
    }

    /// <summary>
    /// Effect ids and pool sizes go straight to EffectManager; Start calls this right after the
    /// stage objects are pre-cached.
    /// </summary>
    void PreCacheCommonEffect()
    {
		//気絶
        Singleton<EffectManager>.I.PreCacheEffect(2, 10);
        //激震
        Singleton<EffectManager>.I.PreCacheEffect(3, 10);
		//ネギキャリー
        Singleton<EffectManager>.I.PreCacheEffect(111, 5);

		//キャラクターのヒットエフェクト
        Singleton<EffectManager>.I.PreCacheEffect(112, 10);
	
		//雷
        Singleton<EffectManager>.I.PreCacheEffect(142, 10);
		//ダメージblur
        Singleton<EffectManager>.I.PreCacheEffect(296, 10);
		//風
        Singleton<EffectManager>.I.PreCacheEffect(236, 1);
    }

	/// <summary>
	/// Each table's Setup runs only after its list in the current quest is checked. A null list
	/// returns false at once, so earlier tables stay set up and later ones are never built; Start
	/// treats false as fatal.
	/// </summary>
	bool SetupTables()
	{
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.styles == null)
		{
			return false;
		}
		StyleTable.Setup(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest);

		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.actionSkills == null)
		{
			return false;
		}
		ActionSkillTable.Setup(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest);

		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.attacks == null)
		{
			return false;
		}
		AttackTable.Setup(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest);

		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.monsters == null)
		{
			return false;
		}
		MonsterTable.Setup(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest);
		return true;
	}

	/// <summary>
	/// Clearing first keeps repeated calls from growing the list, so the indexes stay fixed: 0
	/// green, 1 red, 2 blue, 3 yellow.
	/// </summary>
	void SetupTeamInfo()
	{
		////自分、敵、味方が分かるように
		userTeamId = 0;
		teamColors.Clear();

		teamColors.Add(Color.green );
		teamColors.Add(Color.red    );
		teamColors.Add(Color.blue   );
		teamColors.Add(Color.yellow );
	}

	#region setup

	// マネージャ・テーブル・UIを作り、マスターとステージのマップを読んでからステージの進行 (StageManagerStateFirstSetting) を始める
	IEnumerator Start()
	{
		// The managers must exist before anything below uses their singletons, such as
		// CharacterManager and StageManager.
		CreateManagers();
		SetupTeamInfo();
		if (!SetupTables())
		{
			// Leaving here skips the assignment of isUpdate at the end, so Update stays idle in
			// the failed scene.
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			yield break;
		}
		CreateInGameUI();
		InGameUI.emotionMenu.SetStampButtons(StampData.DeckType.Ingame);	// スタンプはゲーム中のデッキ（UIはステージインの PLAY_INGAME より前に作るので、感情メニューの Awake はルームのデッキを選んでいる）
		CreateObserver();
		yield return StartCoroutine(SetupGlobalData());
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("Action", this, null, false));	// アクションの表のバンドル (CharacterManager.LoadAction)
		// Maps are loaded once per mapId. Stages that share a map reuse the same StageData, and
		// its map chip assets load only the first time that map is seen.
		foreach (var s in generate.stageDatas)
		{
			if (!stageMaps.ContainsKey(s.mapId))
			{
				yield return StartCoroutine(LoadAsyncStageMapData(s.mapId));
				yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(AssetModel.FieldTable.GetAssetPath(stageMaps[s.mapId].MapChipID), this));
			}
			stages.Add(s.stageId, new Stage(s, stageMaps[s.mapId]));
		}
		// This needs both the filled stages and the placement object data that SetupGlobalData
		// loaded, so it has to come after both.
		CheckGimmickMotion();
		// IsCoop4 is checked first, so it takes priority if both coop flags are set; solo play
		// uses the plain unit load.
		if (Singleton<CoopManager>.I.IsCoop4)
		{
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadAsyncPortalUnit());
		}
		else if (Singleton<CoopManager>.I.IsCoop2p)
		{
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadAsyncCoop2pUnit());
		}
		else
		{
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadAsyncUnit());
		}
		PreCacheStageObject();
		PreCacheCommonEffect();
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(AssetModel.Sound.GetUnionAssetPath(), this, null, false));
		Singleton<SoundManager>.I.PreCacheCommonSE();
		yield return StartCoroutine(LoadAsyncActionImages(generate));
		// The stage-in camera path is added to the skill camera paths so that all camera
		// animations load in a single request.
		var cameraPaths = GetActionSkillCameraAnimation(generate);
		cameraPaths.Add(StageInCameraPath);
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(cameraPaths, this));
		if (Singleton<InGameEventObserver>.IsValid())	// リレー: 観測者に開始を知らせる（ステージインが観測者の待機を待つ）
		{
			Singleton<InGameEventObserver>.I.NotifyEvent(new InGameEventInGameStart());
		}
		// Both flags are set last, so neither the stage manager nor Update runs before every asset
		// above has loaded.
		Singleton<StageManager>.I.IsUpdate = true;
		isUpdate = true;
	}

	/// <summary>
	/// Each load waits for the previous one to finish. CheckGimmickMotion later reads
	/// placementObjectDatas, which is filled here.
	/// </summary>
	IEnumerator SetupGlobalData()
	{
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadPlacementObjectData(null));
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadProjectileWeaponData(null));
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadStageEnvironmentData(null));
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadRaceKillerMaster());	// レースデータ
	}

	/// <summary>
	/// Start calls this with a map id, and the loaded StageData is stored in stageMaps under that
	/// id, where Start reads it right after.
	/// </summary>
	IEnumerator LoadAsyncStageMapData(int stageNo)
	{
		var path = AssetModel.StageData.GetAssetPath(stageNo);
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this));
		var map = Singleton<ResourceManager>.I.Load(path) as StageData;
        stageMaps.Add(stageNo, map);
	}

	/// <summary>
	/// Collects the attack image paths and every action skill's touch image paths into one list,
	/// then loads them with a single request.
	/// </summary>
	IEnumerator LoadAsyncActionImages(QuestGenerateModel.Param quest)
	{
		var imagePaths = new List<string>();

		AttackTable.GetImagePathList(quest, imagePaths);

		var actionSkillCount = quest.actionSkills.Count;
		for (int i = 0; i < actionSkillCount; i++)
		{
			quest.actionSkills[i].GetTouchImagePathList(imagePaths);
		}

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(imagePaths, this));
	}
	

	#endregion	//setup

	/// <summary>
	/// Story hides the HP bars and all in-game UI except the map. BossPowerUp freezes every enemy
	/// that is a Player in a posed animation. Any other situation id does nothing.
	/// </summary>
	public void SetupEpsodeSituation(int situationId)
	{
		switch((Refer.EpisodeSituation)situationId)
		{
		case Refer.EpisodeSituation.Story:
			Singleton<UIManager>.I.UIHpBars.SetActive(false);
			InGameUI.HideWithoutMap();
			break;
		case Refer.EpisodeSituation.BossPowerUp:
			var enemys = Singleton<CharacterManager>.I.GetEnemies();
			foreach(var chara in enemys)
			{
				var enemy = chara as Player;
				if(enemy==null) continue;

				//テンション上げモーション
				enemy.AddAnimationClip(Singleton<CharacterManager>.I.LoadCharacterAnimation("anm_02000007"));
				// The clip is added before Play so the name can be found, and Stop ends whatever
				// was running first.
				enemy.animation.Stop();
				enemy.animation.Play("anm_02000007");

				//動き止めとく
				if(enemy.controller!=null) enemy.controller.enabled = false;
				// Turning off the controller and the Player component keeps the enemy's own logic
				// from moving it out of the pose.
				enemy.enabled = false;

				//地面につける
				enemy.transform.localPosition = new Vector3(0,0,2.55f);
				enemy.transform.rotation = Quaternion.identity;

			}
			break;
		}
	}

	/// <summary>
	/// Clears isPopComplete on every enemy and treasure box entry of every stage, so each can be
	/// checked for spawning again.
	/// </summary>
	public void ResetSpawnCheck()
	{
		foreach(var elem in stages)
		{
			var stage = elem.Value;

			foreach(var elem2 in stage.enemies)
			{
				var en = elem2;
				en.isPopComplete = false;
			}

			foreach(var elem2 in stage.treasureBoxs)
			{
				var en = elem2;
				en.isPopComplete = false;
			}
		}
	}

	void CheckGimmickMotion()
	{
		foreach(var obj in stages)
		{
			var stage = obj.Value;

			//やられるものからチェック
			foreach(var po in stage.map.Objects)
			{
				//種別を作る
				int mID = po.GetTypeId();
				// The type id packs a group and a kind: 30012 splits into group 3 and kind 12.
				// Entries whose group or kind is out of range, or whose slot is null, are skipped.
				int gid = mID / 10000;
				int kid = mID % 10000;
				if(gid >= Singleton<GlobalDataManager>.I.placementObjectDatas.Length) continue;
				GlobalDataManager.PlacementObjectData[] datas = Singleton<GlobalDataManager>.I.placementObjectDatas[gid];
				if(datas == null) continue;
				if(kid >= datas.Length) continue;
				GlobalDataManager.PlacementObjectData placementData = datas[kid];
				if(placementData == null) continue;

				//種別チェック
				switch(placementData.script)
				{
					// These flags are only ever set to true here, never cleared, so one matching
					// object anywhere in any stage turns a feature on for the whole quest.
					case "CannonWarp": existCannonWarp = true; break;
					case "JetCannon": existJetCannon = true; break;
					case "JumpWarp": existJumpWarp = true; break;
					case "HotSprings": existHotSprings = true; break;
					case "MountableBallista": existMountableBallista = true; break;
					case "MountableCar": existMountableCar = true; break;
					case "MountableFloatRing": existMountableFloatRing = true; break;
					case "MountableBoat": existMountableBoat = true; break;
					case "RuleFloorObject" : existRuleFloorObject = true; break;
				}

				//スクリプトからインスタンスを作る
				System.Type scripttype = System.Type.GetType(placementData.script);

				//持ち運びが可能かどうか確認
				if(scripttype.IsSubclassOf(typeof(CarryableObjectBase)) || scripttype == typeof(CarryableObjectBase))
				{
					// Set when the placement script's type is CarryableObjectBase or derives from
					// it.
					existCarrying = true;
				}
			}
		}
	}

	/// <summary>
	/// The player's own character is healed whenever it exists, whatever the target. Helpers are
	/// healed only when the target is neither Myself nor Enemy, and the recover sound plays in
	/// every case.
	/// </summary>
	public void CureSp(int addSp, int target)
	{
		var effect = (Refer.AttackTarget)target;
		SpHealData data = new SpHealData(addSp,true, effect, null, false);

		if(Singleton<CharacterManager>.I.myChara != null)
		{
			Singleton<CharacterManager>.I.myChara.SpHeal(data);
		}

		switch(effect)
		{
		case Refer.AttackTarget.Myself:
			break;
		case Refer.AttackTarget.Enemy:
			break;
		default:
			foreach(var helper in Singleton<CharacterManager>.I.helpers)
			{
				if(helper != null) helper.SpHeal(data, false);
			}	
			break;
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.recover, false);
	}

	/// <summary>
	/// Clears all rules first with the same filters, then gives statusId to each eligible
	/// character. An aId of 0 or less falls back to the current stage's attack id, and only the
	/// first hit data is used.
	/// </summary>
	public void GiveRuleAllPlayer(Refer.Status statusId, int aId)
	{
		//前の状態を解除
		RemoveRuleAllPlayer();

		if(aId <= 0)
		{
			aId = Singleton<StageManager>.I.CurrentStage.data.atkId;
		}

		var atkData = AttackTable.Datas[aId];
		var hitData = atkData.hitDatas[0];

		foreach(var elem in Singleton<CharacterManager>.I.characters)
		{
			Character chara = elem;
			if(null == chara)
			{
				continue;
			}
			if(chara.IsEnemy())
			{
				continue;
			}

			//クレイモアならコンビネーションプレイヤー制限
			if(Singleton<CoopManager>.I.IsCoop2p)
			{
				Player p = chara as Player;

				bool ret = false;
				// The loop keeps running after a match; any match marks the character as a buddy
				// member, and it is skipped.
				foreach(var bd in Singleton<InGameManager>.I.buddyMembers)
				{
					if(p == bd) ret = true;
				}

				if(ret == true)
				{
					//対象になる自分のパートナーだった。
					continue;
				}
			}

			//召喚モンスター制限
			if(Singleton<CharacterManager>.I.CheckHelper(chara))
			{
				continue;
			}

			// Characters that block this status keep no rule, because the removal above has
			// already run.
			if(chara.IsBlockStatus(statusId))
			{
				continue;
			}

			// Each case builds the status only if the character does not already have it; any
			// status not listed leaves the character unchanged.
			switch(statusId)
			{
			case Refer.Status.RuleUseSkill:
				if(!chara.GetStatus(Refer.Status.RuleUseSkill))
				{
					var cs = chara.SetupRuleUseSkill(hitData);
					chara.SetStatusList(cs);
				}
				break;
			case Refer.Status.RuleUseRolling:
				if(!chara.GetStatus(Refer.Status.RuleUseRolling))
				{
					var cs = chara.SetupRuleUseRolling(hitData);
					chara.SetStatusList(cs);
				}
				break;
			case Refer.Status.RuleUseChange:
				if(!chara.GetStatus(Refer.Status.RuleUseChange))
				{
					var cs = chara.SetupRuleUseChange(hitData);
					chara.SetStatusList(cs);
				}
				break;
			case Refer.Status.RuleUseRun:
				if(!chara.GetStatus(Refer.Status.RuleUseRun))
				{
					var cs = chara.SetupRuleUseRun(hitData);
					chara.SetStatusList(cs);
				}
				break;
			case Refer.Status.RuleNoRolling:
				if(!chara.GetStatus(Refer.Status.RuleNoRolling))
				{
					var cs = chara.SetupRuleNoRolling(hitData);
					chara.SetStatusList(cs);
				}
				break;
			case Refer.Status.RuleNoSkill:
				if(!chara.GetStatus(Refer.Status.RuleNoSkill))
				{
					var cs = chara.SetupRuleNoSkill(hitData);
					chara.SetStatusList(cs);
				}
				break;
			case Refer.Status.RuleNoChange:
				if(!chara.GetStatus(Refer.Status.RuleNoChange))
				{
					var cs = chara.SetupRuleNoChange(hitData);
					chara.SetStatusList(cs);
				}
				break;
			case Refer.Status.RuleNoRun:
				if(!chara.GetStatus(Refer.Status.RuleNoRun))
				{
					var cs = chara.SetupRuleNoRun(hitData);
					chara.SetStatusList(cs);
				}
				break;
			case Refer.Status.RuleAnswerTrue:
				if(!chara.GetStatus(Refer.Status.RuleAnswerTrue))
				{
					var cs = chara.SetupRuleAnswerTrue(hitData);
					chara.SetStatusList(cs);
				}
				break;
			case Refer.Status.RuleAnswerFalse:
				if(!chara.GetStatus(Refer.Status.RuleAnswerFalse))
				{
					var cs = chara.SetupRuleAnswerFalse(hitData);
					chara.SetStatusList(cs);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Null characters, enemies and characters that block the status return before the old rule is
	/// removed, so they keep whatever rule they had.
	/// </summary>
	public void GiveRuleOnePlayer(Refer.Status statusId, int aId, Character chara)
	{
		if(chara == null || chara.IsEnemy())
		{
			return;
		}

		if(chara.IsBlockStatus(statusId))
		{
			return;
		}

		if(aId <= 0)
		{
			aId = Singleton<StageManager>.I.CurrentStage.data.atkId;
		}

		var atkData = AttackTable.Datas[aId];
		var hitData = atkData.hitDatas[0];

		//前の状態を解除
		chara.RemoveRuleStatus();

		// Only the No and Answer rules are handled here. For the RuleUse statuses the switch does
		// nothing, so the call only clears the previous rule.
		switch(statusId)
		{
		case Refer.Status.RuleNoRolling:
			if(!chara.GetStatus(Refer.Status.RuleNoRolling))
			{
				var cs = chara.SetupRuleNoRolling(hitData);
				chara.SetStatusList(cs);
			}
			break;
		case Refer.Status.RuleNoSkill:
			if(!chara.GetStatus(Refer.Status.RuleNoSkill))
			{
				var cs = chara.SetupRuleNoSkill(hitData);
				chara.SetStatusList(cs);
			}
			break;
		case Refer.Status.RuleNoChange:
			if(!chara.GetStatus(Refer.Status.RuleNoChange))
			{
				var cs = chara.SetupRuleNoChange(hitData);
				chara.SetStatusList(cs);
			}
			break;
		case Refer.Status.RuleNoRun:
			if(!chara.GetStatus(Refer.Status.RuleNoRun))
			{
				var cs = chara.SetupRuleNoRun(hitData);
				chara.SetStatusList(cs);
			}
			break;
		case Refer.Status.RuleAnswerTrue:
			if(!chara.GetStatus(Refer.Status.RuleAnswerTrue))
			{
				var cs = chara.SetupRuleAnswerTrue(hitData);
				chara.SetStatusList(cs);
			}
			break;
		case Refer.Status.RuleAnswerFalse:
			if(!chara.GetStatus(Refer.Status.RuleAnswerFalse))
			{
				var cs = chara.SetupRuleAnswerFalse(hitData);
				chara.SetStatusList(cs);
			}
			break;
		}
	}

	/// <summary>
	/// Uses the same filters as GiveRuleAllPlayer but without the block check, so buddy members in
	/// coop2p and helpers keep their rules.
	/// </summary>
	public void RemoveRuleAllPlayer()
	{
		foreach(var elem in Singleton<CharacterManager>.I.characters)
		{
			Character chara = elem;
			if(null == chara)
			{
				continue;
			}
			if(chara.IsEnemy())
			{
				continue;
			}

			//クレイモアならコンビネーションプレイヤー制限
			if(Singleton<CoopManager>.I.IsCoop2p)
			{
				Player p = chara as Player;

				bool ret = false;
				foreach(var bd in Singleton<InGameManager>.I.buddyMembers)
				{
					if(p == bd) ret = true;
				}

				if(ret == true)
				{
					//対象になる自分のパートナーだった。
					continue;
				}
			}

			//召喚モンスター制限
			if(Singleton<CharacterManager>.I.CheckHelper(chara))
			{
				continue;
			}

			chara.RemoveRuleStatus();
		}
	}

	/// <summary>
	/// Returns true when there is no own character. Otherwise it ANDs OnTimeupStatus over each rule
	/// status the character holds; because &amp;&amp; short-circuits, statuses after the first
	/// false are not asked. Statuses that are not CharacterStatusRule are skipped.
	/// </summary>
	public bool OnTimeupRule()
	{
		if(null == Singleton<CharacterManager>.I.myChara)
		{
			return (true);
		}
		bool isTimeup = true;
		foreach(Refer.Status status in CharacterStatusRule.ruleStatuses)
		{
			var s = Singleton<CharacterManager>.I.myChara.GetStatus(status) as CharacterStatusRule;
			if(null != s)
			{
				isTimeup = isTimeup && s.OnTimeupStatus();
			}
		}
		return (isTimeup);
	}

	public void RemoveRuleOnePlayer(Character chara)
	{
		//前の状態を解除
		chara.RemoveRuleStatus();
	}

	/// <summary>
	/// Unlike RemoveRuleAllPlayer, this skips only nulls and enemies, so buddy members and helpers
	/// lose their rules too.
	/// </summary>
	public void RemoveRuleForceAllPlayer()
	{
		foreach(var elem in Singleton<CharacterManager>.I.characters)
		{
			Character chara = elem;
			if(null == chara)
			{
				continue;
			}
			if(chara.IsEnemy())
			{
				continue;
			}

			chara.RemoveRuleStatus();
		}
	}

	/// <summary>
	/// Same filters as RemoveRuleAllPlayer: enemies, buddy members in coop2p and helpers keep their
	/// place effects.
	/// </summary>
	public void RemovePlaceEffectAllPlayer()
	{
		foreach(var elem in Singleton<CharacterManager>.I.characters)
		{
			Character chara = elem;

			if (null == chara)
			{
				continue;
			}
			if (chara.IsEnemy())
			{
				continue;
			}

			//クレイモアならコンビネーションプレイヤー制限
			if(Singleton<CoopManager>.I.IsCoop2p)
			{
				Player p = chara as Player;

				bool ret = false;
				foreach(var bd in Singleton<InGameManager>.I.buddyMembers)
				{
					if(p == bd) ret = true;
				}

				if(ret == true)
				{
					//対象になる自分のパートナーだった。
					continue;
				}
			}

			//召喚モンスター制限
			if(Singleton<CharacterManager>.I.CheckHelper(chara))
			{
				continue;
			}

			chara.RemovePlaceEffectStatus();
		}
	}

	public void RemovePlaceEffectOnePlayer(Character chara)
	{
		//前の状態を解除
		chara.RemovePlaceEffectStatus();
	}

	/// <summary>
	/// Skips only nulls and enemies, so buddies and helpers are cleared as well.
	/// </summary>
	public void RemovePlaceEffectForceAllPlayer()
	{
		foreach(var elem in Singleton<CharacterManager>.I.characters)
		{
			Character chara = elem;
			if(null == chara)
			{
				continue;
			}
			if(chara.IsEnemy())
			{
				continue;
			}

			chara.RemovePlaceEffectStatus();
		}
	}

	/// <summary>
	/// Returns 0 for an id that is not in ActionSkillTable.
	/// </summary>
	public float GetSkillRecast(int actionSkillId)
	{
		var actionSkill = 0.0f;

		if(ActionSkillTable.Datas.ContainsKey(actionSkillId)){
			actionSkill = ActionSkillTable.Datas[actionSkillId].recast;
		}

		return actionSkill;
	}

	/// <summary>
	/// Returns -1 when there is no positive recast, which includes unknown ids. Otherwise it
	/// returns the elapsed fraction clamped to 0..1: a 20 s recast started 5 s ago gives 0.25.
	/// </summary>
	public float GetAdventureSkillRecastPercent(int skillId)
	{
		float recast = GetSkillRecast(skillId);
		if (recast <= 0)
		{
			return (-1);
		}
		float t = (Time.time - GetAdventureSkillStartTime(skillId)) / recast;
		return (Mathf.Clamp01(t));
	}

	public int GetAdventureSkillRecastLeftTime(int skillId)
	{
		int recast = (int)GetSkillRecast(skillId);

		// Recast, current time and start time are each truncated to int before subtracting: recast
		// 20.7, start 10.9 and now 15.2 give 20 - (15 - 10) = 15. The result turns negative once
		// the recast has passed and is not clamped.
		return recast - ((int)Time.time - (int)GetAdventureSkillStartTime(skillId));
	}

	/// <summary>
	/// Racing quests and quests with float ring or boat mounts disable the rune drive; otherwise
	/// any hand unit in the current deck that allows it enables it.
	/// </summary>
	public bool IsValidRuneDrive()
	{
		// レースタイプ場合は、使用できない
		if (JudgeQuestGameType(Refer.QuestGameType.Racing))
			return false;
		// マウント系ギミックを持っているクエストでは、使用できない
		if (this.existMountableFloatRing)
			return false;
		if (this.existMountableBoat)
			return false;

		// デッキに使用可能なカードがあるなら使用可能にする
		bool isValid = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Exists(u => u.IsValidRuneDrive());
		return isValid;
	}

	void Update()
	{
		if (!isUpdate)
		{
			return;
		}
		// These run in this fixed order every frame, but only after Start has set isUpdate.
		UpdateChain();
		UpdateItemIcon();
		UpdateShowDialog();
		UpdateShowDialogEvent();
		UpdateShowMonsterAdvice();
		UpdateCharacterStatus();
		UpdateRuleStatus();
		UpdateRegenStatus();
		UpdateSpRegenStatus();
		UpdateSubBullet();
		UpdateAutoSupportSkill();
		UpdateHelperMonster();
	}

	protected override void OnDestroy()
	{
		// The time scale is restored to 1 only if the TimeManager still exists; base.OnDestroy
		// runs last, after the owned objects are destroyed.
		if(Singleton<TimeManager>.IsValid ())
		{
			Singleton<TimeManager>.I.SetTimeScale(1.0f);
		}
		// Allプレイアブル向けの事後処理
		if (IsAllPlayableMode () && null != m_allPlayableController)
		{
			m_allPlayableController.ClearPlayers ();
			Destroy (m_allPlayableController);
		}
		if (quickTimeEventManager != null) {
			Destroy (quickTimeEventManager);
			quickTimeEventManager = null;
		}
        base.OnDestroy();
	}

	/// <summary>
	/// UIManager must be created before CameraManager, because CameraManager reads the UI camera
	/// from uiManagerObj.
	/// </summary>
	void CreateManagers()
	{
		// マネージャクラスの作成
		CreateCharaIconManager();
		CreateUIManager();
		CreateCameraManager();
		CreateTransitionManager();
		CreatePathFindingManager();
		CreateCharacterManager();
		CreateStageManager();
		CreateQuickTimeEventManager();
	}

	void CreateObserver()
	{
		bool is_observer = false;

		// Only relay play gets an observer. Tournament relays add a TournamentEventObserver and
		// other relays a TowerRelayEventObserver, each parented under the observer singleton and
		// registered with it.
		is_observer |= this.IsRelay;

		if( is_observer )
		{
			CreateInGameEventObserver();
			if( this.IsRelay && IsTournament )
			{
				UnityEngine.Object pref = Resources.Load( TournamentEventObserver.PrefabPath );
				GameObject obj = (GameObject)Instantiate( pref );

				obj.transform.SetParent( Singleton<InGameEventObserver>.I.transform, false );

				TournamentEventObserver observer = obj.GetComponent<TournamentEventObserver>();
				Singleton<InGameEventObserver>.I.Register( observer );
			}
			else if( this.IsRelay  )
			{
				UnityEngine.Object pref = Resources.Load( TowerRelayEventObserver.PrefabPath );
				GameObject obj = (GameObject)Instantiate( pref );

				obj.transform.SetParent( Singleton<InGameEventObserver>.I.transform, false );

				TowerRelayEventObserver observer = obj.GetComponent<TowerRelayEventObserver>();
				Singleton<InGameEventObserver>.I.Register( observer );
			}
		}

		return;
	}

	/// <summary>
	/// ゲーム終了時のイベントを監視するScriptの作成
	/// </summary>
	public void CreateInGameEventObserver()
	{
		// Parented under this manager without keeping world position, so the observer is destroyed
		// along with the in-game scene objects.
		UnityEngine.Object pref = Resources.Load( InGameEventObserver.PrefabPath );
		GameObject obj = (GameObject)Instantiate( pref );
		obj.transform.SetParent( this.transform, false );
	}

	void CreateUIManager()
	{
		uiManagerObj = Instantiate(Resources.Load("Common/Prefabs/UIManager")) as GameObject;
		uiManagerObj.transform.parent = gameObject.transform;
		uiManagerObj.name = "UIManager";
	}

	void CreatePathFindingManager()
	{
		pathFindingManagerObj = Instantiate(Resources.Load("Common/Prefabs/PathFindingManager")) as GameObject;
		pathFindingManagerObj.transform.parent = gameObject.transform;
		pathFindingManagerObj.name = "PathFindingManager";
	}

	void CreateCameraManager()
	{
		cameraManagerObj = Instantiate(Resources.Load("Common/Prefabs/CameraManager")) as GameObject;
		cameraManagerObj.transform.parent = gameObject.transform;
		// The 3D root is the field camera and the 2D root is the UI manager's camera, which is why
		// the UI manager has to exist first.
		cameraManagerObj.GetComponent<CameraManager>().root3D = fieldCamera.camera;
        cameraManagerObj.GetComponent<CameraManager>().root2D = uiManagerObj.GetComponent<UIManager>().UICamera.camera;
        cameraManagerObj.name = "CameraManager";
	}

	void CreateCharacterManager()
	{
		characterManagerObj = Instantiate(Resources.Load("Common/Prefabs/CharacterManager")) as GameObject;
		characterManagerObj.transform.parent = gameObject.transform;
		characterManagerObj.name = "CharacterManager";
	}

	void CreateCharaIconManager()
	{
		charaIconManagerObj = Instantiate(Resources.Load("Common/Prefabs/CharaIconManager")) as GameObject;
		charaIconManagerObj.transform.parent = gameObject.transform;
		charaIconManagerObj.name = "CharaIconManager";
	}

	void CreateStageManager()
	{
		stageManagerObj = Instantiate(Resources.Load("Common/Prefabs/StageManager")) as GameObject;
		stageManagerObj.transform.parent = gameObject.transform;
		// The stage manager gets the field root and field camera as soon as it is created, before
		// Start uses it.
		stageManagerObj.GetComponent<StageManager>().fieldRoot = fieldRoot;
		stageManagerObj.GetComponent<StageManager>().mainCamera = fieldCamera;
		stageManagerObj.name = "StageManager";
	}

	void CreateTransitionManager()
	{
		transitionManagerObj = Instantiate(Resources.Load("Common/Prefabs/TransitionManager")) as GameObject;
		transitionManagerObj.transform.parent = gameObject.transform;
		transitionManagerObj.name = "TransitionManager";
		// Runs a color-out with zero time and the hint shown, right as the manager is created.
		var info = new TransitionManager.TransitionInfo();
		info.time = 0f;
		info.isShowHint = true;
		transitionManagerObj.GetComponent<TransitionManager>().ColorOut(info);
	}
}
