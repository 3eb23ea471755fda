/*
 * Supplies in-game helpers: it pre-fills pools of damage-number and hit prefabs, and it answers
 * mode, difficulty and retry questions from CoopManager and GlobalDataManager state. It also
 * spawns sub-bullets, builds the local revival parameters and manages the HP gauge and in-game UI
 * visibility. Most methods only read singletons and this class's fields (generate, stages,
 * currentStageId, players). A few keep state between calls: subBulletInfos, which is filled by
 * ShootSubBulletAll and emptied by ClearSubBullet, plus myCharaRevivalParam (built once on first
 * request), coopPartyIds, m_hpGaugeObject and the parallel crusade stat lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class InGameManager : Singleton<InGameManager>
{
	/// <summary>
	/// Loads each prefab by resource path and asks CachedObjectManager to create that many
	/// instances up front. The frequent number and damage fonts get the full count, and the rarer
	/// fonts get a tenth or a fixed small count.
	/// </summary>
	private void PreCacheObjects()
	{
		GameObject imageNumberPrefab = Resources.Load("Common/Prefabs/ImageNumber") as GameObject;
		GameObject damageFontPrefab = Resources.Load("Common/Prefabs/DamageFont") as GameObject;
		GameObject aggregateDamageFontPrefab = Resources.Load("Common/Prefabs/AggregateDamageFont") as GameObject;
		GameObject elementDamageFontPrefab = Resources.Load("Common/Prefabs/ElementDamageFont") as GameObject;
		GameObject hitCounterPrefab = Resources.Load("Common/Prefabs/HitCounter") as GameObject;
		GameObject characterHitPrefab = Resources.Load("Character/Prefabs/CharacterHit") as GameObject;
		GameObject guardFontPrefab = Resources.Load("Common/Prefabs/GuardFont") as GameObject;
		GameObject criticalFontPrefab = Resources.Load("Common/Prefabs/CriticalFont") as GameObject;
		GameObject spDamageFontPrefab = Resources.Load("Common/Prefabs/SpDamageFont") as GameObject;
		GameObject healFontPrefab = Resources.Load("Common/Prefabs/HealFont") as GameObject;
		GameObject spHealFontPrefab = Resources.Load("Common/Prefabs/SpHealFont") as GameObject;
		GameObject justGuardFontPrefab = Resources.Load("Common/Prefabs/JustGuardFont") as GameObject;
		GameObject weakFontPrefab = Resources.Load("Common/Prefabs/WeakFont") as GameObject;
		GameObject resistFontPrefab = Resources.Load("Common/Prefabs/ResistFont") as GameObject;
		// Outside the tutorial the counts are 200 and, by integer division, 20; in the tutorial
		// they are 50 and 5.
		int cacheCount = (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) ? 200 : 50;
		int smallCacheCount = cacheCount / 10;
		Singleton<CachedObjectManager>.I.PreCacheObject(imageNumberPrefab, cacheCount);
		Singleton<CachedObjectManager>.I.PreCacheObject(damageFontPrefab, cacheCount);
		Singleton<CachedObjectManager>.I.PreCacheObject(aggregateDamageFontPrefab, smallCacheCount);
		Singleton<CachedObjectManager>.I.PreCacheObject(elementDamageFontPrefab, smallCacheCount);
		Singleton<CachedObjectManager>.I.PreCacheObject(hitCounterPrefab, smallCacheCount);
		Singleton<CachedObjectManager>.I.PreCacheObject(characterHitPrefab, 10);
		Singleton<CachedObjectManager>.I.PreCacheObject(guardFontPrefab, 5);
		Singleton<CachedObjectManager>.I.PreCacheObject(criticalFontPrefab, 5);
		Singleton<CachedObjectManager>.I.PreCacheObject(spDamageFontPrefab, 10);
		Singleton<CachedObjectManager>.I.PreCacheObject(healFontPrefab, 20);
		Singleton<CachedObjectManager>.I.PreCacheObject(spHealFontPrefab, 10);
		Singleton<CachedObjectManager>.I.PreCacheObject(justGuardFontPrefab, 5);
		Singleton<CachedObjectManager>.I.PreCacheObject(weakFontPrefab, smallCacheCount);
		Singleton<CachedObjectManager>.I.PreCacheObject(resistFontPrefab, smallCacheCount);
	}

	public void ResetInGameUI()
	{
		InGameUI.ResetPosition();
	}

	/// <summary>
	/// True only when the current stage id equals the id of the last entry in generate.stageDatas;
	/// an empty list yields false.
	/// </summary>
	public bool IsLastStage()
	{
		QuestGenerateModel.Stage stage = generate.stageDatas.LastOrDefault<QuestGenerateModel.Stage>();
		if (stage == null)
		{
			return false;
		}
		if (currentStageId == stage.stageId)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the clear and fail states count; the later result state is checked separately by
	/// IsMissionFinishedOrResult.
	/// </summary>
	public bool IsMissionFinished()
	{
		if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear || Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageFail)
		{
			return true;
		}
		return false;
	}

	public bool IsMissionFinishedOrResult()
	{
		if (IsMissionFinished() || Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateResult)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The sources are checked in order. A non-owner in a GTSingle2p room uses the room's lobby
	/// hard flag. In event mode with a current quest, the saved event difficulty for that location
	/// is used. Otherwise the last quest difficulty is used. Any difficulty other than Normal
	/// counts as hard.
	/// </summary>
	public bool IsHardMode()
	{
		if (Singleton<CoopManager>.I.IsGTSingle2p && !Singleton<CoopManager>.I.IsRoomOwner())
		{
			return Singleton<CoopManager>.I.RoomInfo.userLobby.hard != 0;
		}
		if (IsEventMode() && Singleton<GlobalDataManager>.I.m_CurrentQuest != null)
		{
			int locationId = Singleton<GlobalDataManager>.I.m_CurrentQuest.locationId;
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(locationId) != AreaModel.Param.Difficulty.Normal;
		}
		return Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty != AreaModel.Param.Difficulty.Normal;
	}

	public AreaModel.Param.Difficulty GetDifficulty()
	{
		// In coop, a GTSingle2p guest takes the host's lobby value cast to Difficulty, and every
		// other coop type except GTSingle2p is forced to Normal. A GTSingle2p owner falls through
		// to the local rules below.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			if (Singleton<CoopManager>.I.IsGTSingle2p && !Singleton<CoopManager>.I.IsRoomOwner())
			{
				return (AreaModel.Param.Difficulty)Singleton<CoopManager>.I.RoomInfo.userLobby.hard;
			}
			if (!Singleton<CoopManager>.I.IsGTSingle2p)
			{
				return AreaModel.Param.Difficulty.Normal;
			}
		}
		AreaModel.Param.Difficulty result = AreaModel.Param.Difficulty.Normal;
		if (Singleton<GlobalDataManager>.I.isExploreQuest)
		{
			result = AreaModel.Param.Difficulty.Normal;
		}
		else if (Singleton<GlobalDataManager>.I.IsFourStar())
		{
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent)
			{
				result = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(Singleton<GlobalDataManager>.I.m_CurrentQuest.locationId);
			}
			else
			{
				result = (AreaModel.Param.Difficulty)Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
			}
		}
		else if (IsInfinite)
		{
			result = AreaModel.Param.Difficulty.Normal;
		}
		else if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent)
		{
			result = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(Singleton<GlobalDataManager>.I.m_CurrentQuest.locationId);
		}
		else
		{
			result = (AreaModel.Param.Difficulty)Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		}
		return result;
	}

	/// <summary>
	/// In coop the room's lobby flag decides, so every member agrees; offline the flag saved with
	/// the last quest is used.
	/// </summary>
	public bool IsEventMode()
	{
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			return Singleton<CoopManager>.I.RoomInfo.userLobby.isEvent;
		}
		return Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent;
	}

	/// <summary>
	/// Static so callers need no instance; returns team 0 when no InGameManager exists.
	/// </summary>
	public static int GetUserTeamId()
	{
		if (Singleton<InGameManager>.IsValid())
		{
			return Singleton<InGameManager>.I.UserTeamId;
		}
		return 0;
	}

	public void SetDialogWindowType(int type)
	{
		dialogWindowType = type;
	}

	/// <summary>
	/// Retry is offered only offline, outside scenarios, and when the generated quest carries retry
	/// info that is enabled.
	/// </summary>
	public bool IsValidQuestRetry()
	{
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			return false;
		}
		if (IsScenario)
		{
			return false;
		}
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.retryInfo == null)
		{
			return false;
		}
		return Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.retryInfo.Enable;
	}

	public bool IsValidCoopQuestRetry()
	{
		return (Singleton<CoopManager>.I.IsGTCoop4 || Singleton<CoopManager>.I.IsGTCoop2p) && Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.isCoopRetryOpen;
	}

	/// <summary>
	/// Drops any queued sub-bullets that have not been fired.
	/// </summary>
	public void ClearSubBullet()
	{
		subBulletInfos.Clear();
	}

	/// <summary>
	/// Only queues the shot in subBulletInfos, and nothing is fired here. A missing shooter, main
	/// bullet or bullet info drops the request silently.
	/// </summary>
	public void ShootSubBulletAll(StageObject shooter, BulletController mainBullet, GlobalDataManager.ProjectileWeapon.Bullet bulletInfo)
	{
		if (null == shooter)
		{
			return;
		}
		if (null == mainBullet)
		{
			return;
		}
		if (bulletInfo == null)
		{
			return;
		}
		subBulletInfos.Add(new ShootSubBulletInfo(shooter, mainBullet, bulletInfo));
	}

	/// <summary>
	/// Same checks as ShootSubBulletAll, but fires at once instead of queuing.
	/// </summary>
	public void ShootSubBulletInstant(StageObject shooter, BulletController mainBullet, GlobalDataManager.ProjectileWeapon.Bullet bulletInfo)
	{
		if (null == shooter)
		{
			return;
		}
		if (null == mainBullet)
		{
			return;
		}
		if (bulletInfo == null)
		{
			return;
		}
		ShootSubBullet(new ShootSubBulletInfo(shooter, mainBullet, bulletInfo));
	}

	/// <summary>
	/// Resolves the projectile weapon from BulletId and the hit data from the attack table entry at
	/// the info's attackId, indexed by AttackNo. It returns without firing if the weapon is unknown
	/// or AttackNo is past the end of hitDatas.
	/// </summary>
	private void ShootSubBullet(ShootSubBulletInfo info)
	{
		if (info == null)
		{
			return;
		}
		GlobalDataManager.ProjectileWeapon projectileWeapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(info.bulletInfo.BulletId);
		if (projectileWeapon == null)
		{
			return;
		}
		AttackTable.Data data = AttackTable.Datas[info.attackId];
		if (data.hitDatas.Count <= info.bulletInfo.AttackNo)
		{
			return;
		}
		AttackTable.HitData hitData = data.hitDatas[info.bulletInfo.AttackNo];
		// Without a start transform, the offset is applied in world axes from the stored position.
		Vector3 vector = info.position + info.bulletInfo.Offset;
		if (info.startTransform != null)
		{
			// w = 0 makes the matrix rotate and scale the offset without adding translation. For
			// example, an offset of (0,0,1) on a transform yawed 90 degrees becomes roughly
			// (1,0,0), and that is then added to the transform's current position.
			Vector4 worldOffset = info.startTransform.localToWorldMatrix * new Vector4(info.bulletInfo.Offset.x, info.bulletInfo.Offset.y, info.bulletInfo.Offset.z, 0f);
			vector = info.startTransform.position + new Vector3(worldOffset.x, worldOffset.y, worldOffset.z);
		}
		if (info.shooter == null)
		{
			return;
		}
		// The rotation is the stored rotation followed by a yaw of bulletInfo.Rotate degrees about
		// Y.
		BulletController bulletController = info.shooter.Shoot(hitData, info.bulletInfo.BulletId, info.bulletInfo.Speed, vector, info.rotate * Quaternion.Euler(0f, info.bulletInfo.Rotate, 0f), info.shooter.AttackValue, info.shooter.Hit, info.startTransform, false, 0f, 10f, false, false);
		if (null != bulletController)
		{
			// The stored boost rates are copied onto the bullet first; the collision below reads
			// them back from the bullet.
			bulletController.SkillId = info.skillId;
			bulletController.ActionUpRateToTheEnd = info.actionUpRateToTheEnd;
			bulletController.skillDamageUpRate = info.skillDamageUpRate;
			bulletController.soulBoostDamageUpRate = info.soulBoostDamageUpRate;
			bulletController.rejectBurstDamageUpRate = info.rejectBurstDamageUpRate;
			bulletController.AttackBoostValue = info.attackBoostValue;
			bulletController.usedSpBySkill = info.usedSpBySkill;
			bulletController.OffsetOrderId = info.bulletInfo.AttackNo;
			// The collision's attack value is the shooter's AttackValue plus the copied
			// AttackBoostValue.
			bulletController.SetupShootAttackCollision(info.shooter, projectileWeapon.lifeTime, hitData, info.shooter.AttackValue + bulletController.AttackBoostValue, info.shooter.Hit);
			AttackCollision attackCollision = bulletController.GetComponent<AttackCollision>();
			if (null != attackCollision)
			{
				Player player = info.shooter as Player;
				// Non-player shooters always get the skill id on the collision; players whose card
				// passes IsBerumeru or IsTWSpecialChar do not.
				if (player == null || (!GlobalDataManager.IsBerumeru(player.unit.Card) && !GlobalDataManager.IsTWSpecialChar(player.unit.Card)))
				{
					attackCollision.skillId = info.skillId;
				}
				attackCollision.attack.ActionUpRateToTheEnd = bulletController.ActionUpRateToTheEnd;
				attackCollision.attack.SkillDamageUpRate = bulletController.skillDamageUpRate;
				attackCollision.attack.SoulBoostDamageUpRate = bulletController.soulBoostDamageUpRate;
				attackCollision.attack.RejectBurstDamageUpRate = bulletController.rejectBurstDamageUpRate;
				attackCollision.attack.ChainDamageNum = bulletController.ChainDamageNum;
				attackCollision.attack.UsedSpBySkill = bulletController.usedSpBySkill;
			}
		}
	}

	/// <summary>
	/// In all-NPC mode, slots 4 and above are treated as helpers.
	/// </summary>
	public bool CheckPluralHelper(int slotNo)
	{
		return IsAllNpcMode() && slotNo >= 4;
	}

	/// <summary>
	/// Only in coop, and only for a non-enemy, non-friendship-ghost player whose IsOriginal is
	/// false, does the config's low-multi setting apply; everything else returns false.
	/// </summary>
	public bool IsLowMultiMode(StageObject chara)
	{
		bool result = false;
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			Player player = chara as Player;
			if (player != null && !player.IsOriginal && !player.IsEnemy() && !player.IsFriendshipGhost)
			{
				result = (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Config.isLowMultiMode);
			}
		}
		return result;
	}

	/// <summary>
	/// Damage is hidden only in coop with aggregate damage turned on, and then only when the
	/// attacker resolves to a non-original player. A null character, an enemy attacker or anything
	/// offline is always shown.
	/// </summary>
	public bool IsShowDamage(StageObject chara)
	{
		if (chara == null)
		{
			return true;
		}
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			if (Singleton<GlobalDataManager>.I.m_Config.doAggregateDamage)
			{
				Player attackPlayer = GetAttackPlayer(chara);
				return attackPlayer == null || attackPlayer.IsOriginal;
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// Returns the object itself if it is a non-enemy Player, or else its summons owner if that is
	/// one. Otherwise it returns null.
	/// </summary>
	private Player GetAttackPlayer(StageObject so)
	{
		Player player = so as Player;
		if (player != null && !player.IsEnemy())
		{
			return player;
		}
		if (so.SummonsOwner != null)
		{
			player = (StageObject)so.SummonsOwner as Player;
			if (player != null && !player.IsEnemy())
			{
				return player;
			}
		}
		return null;
	}

	/// <summary>
	/// This and the next two mode checks read the current quest's flag, and all three are false in
	/// coop.
	/// </summary>
	public bool IsAllNpcMode()
	{
		return Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_CurrentQuest.IsPluralHelper && !(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop);
	}

	public bool IsAllPlayableMode()
	{
		return Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_CurrentQuest.IsAllPlayable && !(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop);
	}

	/// <summary>
	/// Combines the flags of the current quest and the generated quest with OR, skipping whichever
	/// is null.
	/// </summary>
	public bool IsAllPlayableModeAI()
	{
		if (IsCoop())
		{
			return false;
		}
		if (!Singleton<GlobalDataManager>.IsValid())
		{
			return false;
		}
		bool result = false;
		if (Singleton<GlobalDataManager>.I.m_CurrentQuest != null)
		{
			result |= Singleton<GlobalDataManager>.I.m_CurrentQuest.IsAllPlayableAI;
		}
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest != null)
		{
			result |= Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsAllPlayableAI;
		}
		return result;
	}

	public bool IsDominationMode()
	{
		return Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_CurrentQuest.IsDomination && !(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop);
	}

	private bool IsCoop()
	{
		return Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
	}

	/// <summary>
	/// Counts time only for the locally controlled character: the original in coop, or a non-helper
	/// Player offline. The frame's DeltaTime3D is converted to milliseconds through Util.Ftoi, so a
	/// 0.02 s frame passes 20f.
	/// </summary>
	public void UpdateTotalActionTime(Character chara)
	{
		if ((Singleton<CoopManager>.I.IsCoop && chara.IsOriginal) || (!Singleton<CoopManager>.I.IsCoop && chara is Player && !Singleton<CharacterManager>.I.IsHelper(chara)))
		{
			// The total is capped at 2147482647, which is 1000 below int.MaxValue.
			int totalActionTime = Math.Min((int)Singleton<InGameManager>.I.result.TotalActionTime + Util.Ftoi((float)(Singleton<TimeManager>.I.DeltaTime3D * 1000f)), 2147482647);
			Singleton<InGameManager>.I.result.TotalActionTime = totalActionTime;
		}
	}

	/// <summary>
	/// Appends the source entries whose cId matches the card to destlist, keeping their order. A
	/// null source or card leaves destlist untouched, and destlist itself must not be null.
	/// </summary>
	private void PickUpPlayableAIInfoList(List<QuestGenerateModel.PlayableAIInfo> srclist, CardModel.Param card, List<QuestGenerateModel.PlayableAIInfo> destlist)
	{
		if (srclist == null)
		{
			return;
		}
		if (card == null)
		{
			return;
		}
		for (int i = 0; i < srclist.Count; i++)
		{
			QuestGenerateModel.PlayableAIInfo playableAIInfo = srclist[i];
			if (playableAIInfo.cId == card.cId)
			{
				destlist.Add(playableAIInfo);
			}
		}
	}

	/// <summary>
	/// Always returns a new list, which is empty when generate or its AI list is missing.
	/// </summary>
	public List<QuestGenerateModel.PlayableAIInfo> LookUpPlayableAIInfoList(CardModel.Param card)
	{
		List<QuestGenerateModel.PlayableAIInfo> aiInfoList = new List<QuestGenerateModel.PlayableAIInfo>();
		if (generate == null || generate.playableAiInfoList == null)
		{
			return aiInfoList;
		}
		PickUpPlayableAIInfoList(generate.playableAiInfoList, card, aiInfoList);
		return aiInfoList;
	}

	public List<QuestGenerateModel.PlayableAIInfo> LookUpSummonPlayerAIInfoList(CardModel.Param card)
	{
		List<QuestGenerateModel.PlayableAIInfo> aiInfoList = new List<QuestGenerateModel.PlayableAIInfo>();
		if (generate == null || generate.summonPlayerAiInfoList == null)
		{
			return aiInfoList;
		}
		PickUpPlayableAIInfoList(generate.summonPlayerAiInfoList, card, aiInfoList);
		return aiInfoList;
	}

	public QuestGenerateModel.ExtraCameraInfo GetExtraCameraInfo()
	{
		if (generate == null || generate.exCameraInfo == null)
		{
			return null;
		}
		return generate.exCameraInfo;
	}

	/// <summary>
	/// Returns the first camera entry of the current stage. It returns null if the stage is not in
	/// stages or has no entries.
	/// </summary>
	public QuestGenerateModel.Stage.StageMapCameraInfo GetStageMapCameraInfo()
	{
		Stage value;
		if (!stages.TryGetValue(currentStageId, out value))
		{
			return null;
		}
		if (value.data.stageMapCameraInfoDatas == null)
		{
			return null;
		}
		if (value.data.stageMapCameraInfoDatas.Count <= 0)
		{
			return null;
		}
		return value.data.stageMapCameraInfoDatas[0];
	}

	/// <summary>
	/// Maps other users' ids to their user card ids, creating the map on first use. The local
	/// player's own id is skipped, and a repeated uid overwrites the earlier value.
	/// </summary>
	public void SetCoopPartyInfo(int uid, int ucid)
	{
		if (uid == Singleton<GlobalDataManager>.I.m_Player.info.id)
		{
			return;
		}
		if (coopPartyIds == null)
		{
			coopPartyIds = new Dictionary<int, int>();
		}
		if (!coopPartyIds.ContainsKey(uid))
		{
			coopPartyIds.Add(uid, ucid);
		}
		else
		{
			coopPartyIds[uid] = ucid;
		}
	}

	public void RequestPing()
	{
		// Throttled on real time: a ping is sent the first time (timestamp 0) or once more than
		// requestSpan seconds have passed. The timestamp is set before the request, and the
		// response is ignored.
		if (currentRequestPing == 0f || Time.realtimeSinceStartup - currentRequestPing > requestSpan)
		{
			currentRequestPing = Time.realtimeSinceStartup;
			Singleton<NetworkManager>.I.Request<PingModel>(PingModel.URL, delegate(PingModel ret)
			{
			}, string.Empty);
		}
	}

	private void CreateMyCharaRevivalParam()
	{
		// Built only once. Later calls, including through GetMyCharaRevivalParam, reuse the first
		// result even if the players change.
		if (myCharaRevivalParam == null)
		{
			myCharaRevivalParam = new CharacterRevivalField.Param();
			int bestRevivalLimit = 0;
			int bestRaysAddCount = 0;
			int playerCount = players.Length;
			for (int i = 0; i < playerCount; i++)
			{
				Player player = Singleton<InGameManager>.I.players[i];
				// Empty slots and negative slot numbers are skipped.
				if (!(player == null) && player.PlayerSlotNo >= 0)
				{
					bool isMyChara = false;
					if (Singleton<CoopManager>.I.IsCoop)
					{
						isMyChara = Singleton<CoopManager>.I.IsMyChara(player.PlayerSlotNo);
					}
					else if (player.PlayerSlotNo != 4 && !Singleton<InGameManager>.I.CheckPluralHelper(player.PlayerSlotNo))
					{
						isMyChara = true;
					}
					if (isMyChara)
					{
						int revivalLimit = player.GetRevivalLimit();
						if (revivalLimit > 0)
						{
							PassiveSkill.RaysPowerUp getRaysPowerUpParam = player.GetRaysPowerUpParam;
							int raysAddCount = 0;
							if (getRaysPowerUpParam != null)
							{
								raysAddCount = getRaysPowerUpParam.raysAddCount;
							}
							// Keeps the character with the largest revivalLimit + raysAddCount.
							// The comparison is strict, so on a tie the earlier slot wins.
							if (bestRevivalLimit + bestRaysAddCount < revivalLimit + raysAddCount)
							{
								bestRevivalLimit = revivalLimit;
								bestRaysAddCount = raysAddCount;
							}
						}
					}
				}
			}
			// For example, a best limit of 3 with 2 extra rays gives limitCount 5 and
			// defaultLimitCount 2. If no local character has a limit above 0, the result is 0 and
			// -1.
			myCharaRevivalParam.limitCount = bestRevivalLimit + bestRaysAddCount;
			myCharaRevivalParam.defaultLimitCount = bestRevivalLimit - 1;
		}
	}

	public CharacterRevivalField.Param GetMyCharaRevivalParam()
	{
		CreateMyCharaRevivalParam();
		return myCharaRevivalParam;
	}

	/// <summary>
	/// Does nothing until the parameter has been created, because raysCount lives on that object.
	/// </summary>
	public void MyCharaRevivalCountUp()
	{
		if (myCharaRevivalParam != null)
		{
			myCharaRevivalParam.raysCount++;
		}
	}

	/// <summary>
	/// Both checks need a quick-time-event quest and an existing quickTimeEventManager before its
	/// flag is consulted.
	/// </summary>
	public bool IsStartQuickTimeEvent()
	{
		if (!generate.IsQuickTimeEvent())
		{
			return false;
		}
		if (quickTimeEventManager == null)
		{
			return false;
		}
		return quickTimeEventManager.IsEventTime;
	}

	public bool IsJudgeQuickTimeEvent()
	{
		if (!generate.IsQuickTimeEvent())
		{
			return false;
		}
		if (quickTimeEventManager == null)
		{
			return false;
		}
		return quickTimeEventManager.IsEventJudge;
	}

	/// <summary>
	/// Builds a new list on each call, holding the reborn effect asset path entries and the
	/// RebornSE sound path.
	/// </summary>
	private List<string> GetRebornQuestAssetPaths()
	{
		return new List<string>
		{
			AssetModel.Effect.GetAssetPath(11529),
			AssetModel.Effect.GetAssetPath(11529),
			AssetModel.Sound.GetAssetPath(RebornSE)
		};
	}

	/// <summary>
	/// No bounds check is done: the buddy slot from CoopManager, or CurrentCharacterSlotNo, must be
	/// a valid index into players.
	/// </summary>
	public Player GetCurrentOperatedPlayer(bool isBuddy = false)
	{
		if (isBuddy)
		{
			return players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
		}
		return players[CurrentCharacterSlotNo];
	}

	/// <summary>
	/// Starts auto support on the first buddy whose stage object id matches the packet's
	/// destination and that has the skill, and returns true. It returns false if none matches.
	/// </summary>
	public bool AutoSupportPacketProcess(Coop_Model_Base model)
	{
		int count = buddyMembers.Count;
		for (int i = 0; i < count; i++)
		{
			Player player = buddyMembers[i];
			if (Singleton<StageManager>.I.GetStageObjectId(player) == model.dest_object_id && player.HasAutoSupportSkill)
			{
				player.StartAutoSupport();
				return true;
			}
		}
		return false;
	}

	private bool HasHpGauge
	{
		get
		{
			return m_hpGaugeObject != null;
		}
	}

	/// <summary>
	/// Loads "UI/Prefabs/UI_InGameHpGauge" plus the given suffix, instantiates it, and parents it
	/// under InGameUI at zero local position with unit scale. The handedness event is then sent so
	/// listeners can apply the friend-icon side setting.
	/// </summary>
	public UI_InGameHpGauge CreateHpGauge(string prefabName)
	{
		UnityEngine.Object prefab = Resources.Load("UI/Prefabs/UI_InGameHpGauge" + prefabName);
		m_hpGaugeObject = (UnityEngine.Object.Instantiate(prefab) as GameObject);
		UI_InGameHpGauge hpGauge = m_hpGaugeObject.GetComponent<UI_InGameHpGauge>();
		hpGauge.transform.parent = InGameUI.transform;
		hpGauge.transform.localPosition = Vector3.zero;
		hpGauge.transform.localScale = Vector3.one;
		if (Singleton<InGameEventObserver>.IsValid())
		{
			Singleton<InGameEventObserver>.I.NotifyEvent(new InGameEventChangeHandednessType(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft));
		}
		return hpGauge;
	}

	public void DestroyHpGauge()
	{
		// The reference is cleared after destruction so HasHpGauge reports false.
		Util.SafeDestroy(m_hpGaugeObject);
		m_hpGaugeObject = null;
	}

	/// <summary>
	/// Appends HP, SP truncated to int, and user card id for each non-null player. The three lists
	/// stay parallel by index, and earlier entries are kept because nothing is cleared here.
	/// </summary>
	public void saveCrusadeStats()
	{
		foreach (Player player in Singleton<InGameManager>.I.players)
		{
			if (player != null)
			{
				crusadeCardHps.Add(player.Hp);
				crusadeCardSps.Add((int)player.Sp);
				crusadeUserCardIds.Add(player.unit.ucId);
			}
		}
	}

	/// <summary>
	/// Shows the in-game UI but keeps the virtual stick display off.
	/// </summary>
	public void ActiveInGameUI()
	{
		InGameUI.gameObject.SetActive(true);
		virtualStick.SetVirtualStickDisp(false);
	}

	public void CloseInGameUI()
	{
		// Event logs and the skill cut-in are reset before the UI object is deactivated.
		InGameUI.CleanupEventLogs();
		InGameUI.ResetSkillCutIn();
		InGameUI.gameObject.SetActive(false);
		virtualStick.SetVirtualStickDisp(false);
	}
}
