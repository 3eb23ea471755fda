/*
 * Brings summoned and regular players onto and off the field, records picked-up items in the quest
 * result, runs the quest-failure and retry flows, sets up leader and party skills, and draws the
 * remaining-time display. A summon runs as a coroutine: it locks two UI slots, places and animates
 * the player, and finishes setup in the appear action's completion callback. Summoned players go
 * back through ReturnSummonPlayer, which strips the summon components before the return coroutine
 * runs. Other players return through ReturnPlayer. Every return path first calls PreReturnPlayer,
 * which sets IsReturning and disables the character controller; IsValidLayoutChange reads
 * IsReturning. SetupLeaderSkill can collect the applied skills into a list for SetupPartySkill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class InGameManager : Singleton<InGameManager> {
	/// <summary>
	/// 召喚プレイヤーを登場させる
	/// </summary>
	/// <param name="pushedCharacterSlotNo">ボタンを押したキャラクーのスロット番号</param>
	private IEnumerator AppearSummonPlayerImpl(int pushedCharacterSlotNo) {
		// 	現在操作中のキャラクターのスロット番号
		int currentSlotNo = InGameUI.GetUISlotNo(CurrentCharacterSlotNo);
		// Both the current slot and the chosen slot stay locked until the appear action's
		// onCompleteAction unlocks them, so player changes are blocked for the whole entrance.
		InGameUI.playerInfos[currentSlotNo].IsPlayerChangeable = false;
		int selectSlotNo = InGameUI.GetUISlotNo(pushedCharacterSlotNo);
		InGameUI.playerInfos[selectSlotNo].IsPlayerChangeable = false;

		// While IsAppearing is set, IsValidLayoutChange reports false for the whole party.
		Player nextPlayer = GetNextAppearPlayer(pushedCharacterSlotNo);
		nextPlayer.IsAppearing = true;
		nextPlayer.PushVelocity = Vector3.zero;

		// The summon time is taken from the skill the leader is acting, so this coroutine expects
		// myChara to be a Player whose current state is a PlayerStateAction.
		Player readerPlayer = Singleton<CharacterManager>.I.myChara as Player;
		PlayerStateAction playerStateAction = readerPlayer.StateContext.CurrentState as PlayerStateAction;
		float summonPlayerTime = playerStateAction.Skill.summonPlayerTime;


		// 絆ボイスを再生
		nextPlayer.PlayVoice(SoundManager.VoiceType.Appear);

		float waitTime = 0.25f; // 絆ボイスが聞ける時間待つ
		// WaitForSeconds counts scaled time, so a lowered Time.timeScale lengthens this pause.
		yield return new WaitForSeconds(waitTime);

		// リーダーの場所に設置
		SetupSummonPlayerTransform(readerPlayer, nextPlayer);
		// The object is activated only after it has been placed at the leader, so its first
		// visible frame already uses that transform.
		nextPlayer.gameObject.SetActive(true);

		// ユーザーのコントローラーを破棄する
		Destroy(nextPlayer.controller);
		

		// 助っ人プレイヤーとしてセットする
		Singleton<CharacterManager>.I.SummonPlayer = nextPlayer;

		// アニメーションを流す
		nextPlayer.GetComponent<Animation>().Stop(nextPlayer.unit.GetChangeReturnMotion(nextPlayer.CurrentWeaponSubType
			, CardModel.Param.JobStyleScene.InGame));
		// The appear action is started here, but its first motion is applied only at the end of
		// the method, after onCompleteAction has been attached.
		CharacterStateAction state = nextPlayer.PlayActionPath(nextPlayer.unit.GetChangeAppearActionName(nextPlayer.CurrentWeaponSubType
			, CardModel.Param.JobStyleScene.InGame), Character.ActingActionMode.Normal);

		// Runs once the appear action completes. An existing AI controller is reused; the leader
		// is assigned before SetupAIController. Then the slots are unlocked and the timed
		// SummonPlayerController gets the summonPlayerTime captured earlier.
		state.onCompleteAction = () => {
			// SummonPlayerにAIControllerを入れて操作できるようにする
			SummonPlayerAIController AIController = nextPlayer.gameObject.GetComponent<SummonPlayerAIController>();
			if (AIController == null) {
				AIController = nextPlayer.gameObject.AddComponent<SummonPlayerAIController>();
			}
			AIController.SetLeaderCharacter(readerPlayer);
			AIController.SetupAIController();

			// アニメーション終了後の処理
			nextPlayer.OnCompleteSummonPlayerAppear(false, true);

			InGameUI.playerInfos[currentSlotNo].IsPlayerChangeable = true;
			InGameUI.playerInfos[selectSlotNo].IsPlayerChangeable = true;

			// Added without a lookup, unlike the AI controller; ReturnSummonPlayer destroys both
			// components when the summon ends.
			SummonPlayerController sp = nextPlayer.gameObject.AddComponent<SummonPlayerController>();
			sp.Setup(readerPlayer, summonPlayerTime);
			// クリーンアップ
			nextPlayer.RemoveRuleStatus();
			nextPlayer.RemovePlaceEffectStatus();
		};

		// Applying the first motion after the callback is set ensures the completion handler is in
		// place before the action can finish.
		state.ApplyFirstMotion();
	}
	/// <summary>
	/// 召喚モードのプレイヤーを帰らせる
	/// </summary>
	/// <param name="player">対象プレイヤー</param>
	public void ReturnSummonPlayer(Player player, System.Action onComplete = null) {
		// Clearing SummonPlayer and removing both summon components comes first, so the leaving
		// player no longer runs as a summon while its return coroutine plays.
		Singleton<CharacterManager>.I.SummonPlayer = null;
		Destroy(player.gameObject.GetComponent<SummonPlayerController>());
		Destroy(player.gameObject.GetComponent<SummonPlayerAIController>());

		PreReturnPlayer(player);
		StartCoroutine(ReturnSummonPlayerImpl(player, onComplete));
	}

	/// <summary>
	/// Three paths decide what is awaited: a dead player is polled each frame until IsCompleteDead;
	/// a player that can act plays the return action and waits for its completion; otherwise
	/// nothing is awaited. Cleanup then runs in the same order for all three, and onComplete is
	/// called last.
	/// </summary>
	private IEnumerator ReturnSummonPlayerImpl(Player player, System.Action onComplete) {
		// Read once at the start, so the same value decides whether the return action plays and
		// what flag is passed to OnCompleteCharaChangeReturn.
		bool isPredationUnableAct = player.IsPredactionUnableAct();
		if (player.IsDead()) {
			while (!player.IsCompleteDead) {
				yield return null;
			}
		} else if (!isPredationUnableAct) {
			CharacterStateAction state = player.PlayActionPath(player.unit.GetChangeReturnActionName(player.CurrentWeaponSubType
				, CardModel.Param.JobStyleScene.InGame), Character.ActingActionMode.Normal);
			// The lambda closes over this local, and the loop yields one frame at a time until the
			// action's completion callback sets it.
			bool finished = false;
			state.onCompleteAction = () => {
				finished = true;
			};
			while (!finished) {
				yield return null;
			}
		}
		// 帰るときにステータスをクリーンアップ
		player.ForEachStatus(s => s.OnCompleteCharaChangeDisapper());
	
		// The flag is the inverse of the value captured at the start, and this also holds for a
		// dead player.
		player.OnCompleteCharaChangeReturn(!isPredationUnableAct);
	
		// キャラチェンジルール効果処理
		Player readerPlayer = Singleton<CharacterManager>.I.myChara as Player;
		// The rule and place-effect statuses are looked up on the leader (myChara), not on the
		// player that is leaving.
		foreach (Refer.Status ruleStatus in CharacterStatusRule.ruleStatuses) {
			CharacterStatusRule status = readerPlayer.GetStatus(ruleStatus) as CharacterStatusRule;
			if (null != status) {
				status.SetReservePlayer();
			}
		}
		// 場所効果 チェンジ前
		foreach (Refer.Status ruleStatus in CharacterStatusPlaceEffect.DerivationType) {
			CharacterStatusPlaceEffect status = readerPlayer.GetStatus(ruleStatus) as CharacterStatusPlaceEffect;
			if (null != status) {
				status.SetReservePlayer();
			}
		}
		if (onComplete != null) {
			onComplete();
		}
	}

	/// <summary>
	/// Activates the player and plays its appear action. The player's controller stops thinking
	/// until that action completes, so the controller must be non-null.
	/// </summary>
	public void PlayAppearAnimation(Player player) {
		player.gameObject.SetActive(true);
		player.GetComponent<Animation>().Stop(player.unit.GetChangeAppearMotion(player.CurrentWeaponSubType, CardModel.Param.JobStyleScene.InGame));
		CharacterStateAction state = player.PlayActionPath(player.unit.GetChangeAppearActionName(player.CurrentWeaponSubType
			, CardModel.Param.JobStyleScene.InGame), Character.ActingActionMode.Normal);
		// Set after the action is created but before its first motion, and cleared only by
		// onCompleteAction.
		player.controller.isStopThinking = true;
		state.onCompleteAction = () => {
			player.controller.isStopThinking = false;
		};
		state.ApplyFirstMotion();
	}

	/// <summary>
	/// Returns false while any non-null player is mid-return or mid-appear, or while a skill effect
	/// is playing. With no players, or only null entries, only the skill check decides.
	/// </summary>
	public bool IsValidLayoutChange() {
		foreach (Player player in players) {
			if (player == null) {
				continue;
			}
			if (player.IsReturning) {
				return false;
			}
			if (player.IsAppearing) {
				return false;
			}

		}
		// スキル演出中は交代不可
		if (InGameUI.IsSkillPlaying) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Shared by every return path. On the damage-blast path it runs once before the blast and
	/// again inside ReturnPlayer.
	/// </summary>
	public void PreReturnPlayer(Player player) {
		player.OnBeforeCharaChangeReturn();
		// 帰る状態にする
		player.IsReturning = true;
		// ターゲットを無視してもらう
		player.LostTarget();
		// HPバーを隠す
		player.HideHpBar();
		// Only the all-playable AI branch of ReturnPlayer re-enables the controller; on other
		// paths it stays disabled after the return.
		player.characterController.enabled = false;
	}

	/// <summary>
	/// Returns the return action's state, or null when no action is played. In all-playable AI
	/// mode, CanReturn is false, so the player is completed at once with false and handed to
	/// SetupPlayableAIPlayer. With an all-playable controller present, neither branch runs and null
	/// is returned.
	/// </summary>
	public CharacterStateAction ReturnPlayer(Player player, Player nextPlayer = null) {
		PreReturnPlayer(player);
		
		player.PlayVoice(SoundManager.VoiceType.Return);
		CharacterStateAction state = null;

		if (CanReturn()) {
			// 帰る状態にする
			state = player.PlayActionPath(player.unit.GetChangeReturnActionName(player.CurrentWeaponSubType
			, CardModel.Param.JobStyleScene.InGame), Character.ActingActionMode.Normal);
			state.onCompleteAction = () => {
				player.OnCompleteCharaChangeReturn(true);
			};
			// IgnoreAttack is switched off only when the return animation is actually played.
			player.GetAttackEffect(Refer.Status.IgnoreAttack).IsEnabled = false;
		}

		// CanReturn is false in this mode, so this branch and the animated one never both run.
		if (IsAllPlayableModeAI()) {
			player.OnCompleteCharaChangeReturn(false);
			SetupPlayableAIPlayer(player, nextPlayer);
			player.characterController.enabled = true;
		}

		return state;
	}

	/// <summary>
	/// The blast and the delayed return run as a coroutine; the player is already flagged as
	/// returning during the knock-back.
	/// </summary>
	public void DamageBlastAndReturnPlayer(Player player, Vector3 velocity) {
		PreReturnPlayer(player);
		StartCoroutine(DamageBlastAndReturnPlayerImpl(player, velocity));
	}

	private IEnumerator DamageBlastAndReturnPlayerImpl(Player player, Vector3 velocity) {
		player.DamageBlast(velocity);

		// A fixed 1.5 seconds of scaled time lets the blast play before the idle and return.
		yield return new WaitForSeconds(1.5f);

		player.Idle();
		// The state returned by ReturnPlayer is discarded here.
		ReturnPlayer(player);
	}

	/// <summary>
	/// Checked in this order; each false result leaves the return to another path.
	/// </summary>
	private bool CanReturn() {
		// AllPlayableの場合はCommandのDoReturnを処理に任せる
		if (IsAllPlayableMode() && m_allPlayableController != null) {
			return false;
		}

		// 自動プレイの場合には帰らせない
		if (IsAllPlayableModeAI()) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Each case adds the item to the matching list or counter in result. Gold and soul add the
	/// leader-skill bonus locally only when the server does not compute it. With num 7 and
	/// GoldUpRate 0.15, 7 * 0.15 = 1.05 truncates to 1, giving 8.
	/// </summary>
	public void CatchItem(Item item) {
		switch (item.type) {
		case Refer.ItemType.Gold:
			// サーバーで計算するので、クエストリザルトの値は通常時に加算はしない
			if (Singleton<GlobalDataManager>.I.m_Player.info.isCalcGoldSoulUpLeaderSkillByServer == true) {
				// The raw amount is stored, with no rate applied on the client.
				result.gold += item.num;
			} else {
				result.gold += item.num + (int)(item.num * InGameLeaderSkill.GoldUpRate);
			}
			Singleton<SoundManager>.I.Play(SoundManager.SE.gold, false, 0.0f);
			break;
		case Refer.ItemType.Soul:
			// サーバーで計算するので、クエストリザルトの値は通常時に加算はしない
			if (Singleton<GlobalDataManager>.I.m_Player.info.isCalcGoldSoulUpLeaderSkillByServer == true) {
				result.soul += item.num;
			} else {
				result.soul += item.num + (int)(item.num * InGameLeaderSkill.SoulUpRate);
			}
			Singleton<SoundManager>.I.Play(SoundManager.SE.get1, false, 0.0f);
			break;
		case Refer.ItemType.EventPoint:
			questTypeEventController.OnCatchItem(item);
			break;
		case Refer.ItemType.Card:
			result.cardIds.Add(item.id);
			break;
		case Refer.ItemType.Weapon:
			AddItemGetLog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COMMON_WEAPON));
			result.weaponIds.Add(item.id);
			Singleton<SoundManager>.I.Play(SoundManager.SE.get2, false, 0.0f);
			break;
		case Refer.ItemType.TownDecoration:
			result.ornamentIds.Add(item.id);
			break;
		case Refer.ItemType.SpecialTreasure:
			// The effect is shown only in infinite mode; the treasure id is recorded either way.
			if (IsInfinite) {
				InGameUI.PlayTreasureGetEffect();
			}
			result.spTreasureIds.Add(item.treasureId);
			break;
		case Refer.ItemType.Item:
			result.itemIds.Add(item.id);
			// 描写オフ時はメッセージが重なるので非表示に
			if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll) {
				AddItemGetLog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COMMON_RUNE));
			}
			Singleton<SoundManager>.I.Play(SoundManager.SE.lune_get, false, 0.0f);
			break;
			case Refer.ItemType.RandomDropAccessory:
				result.randomDropAccessoryGroupIds.Add(item.id);
				break;
			default:
			// Sp, Hp and PassiveItem are handled in this inner switch. Any other type reaching it
			// changes nothing.
			switch (item.type) {
			case Refer.ItemType.Sp:		// スキル回復
				// SP recovery goes to item.target; HP recovery, below, covers the leader and all
				// helpers.
				CureSp(item.num, item.target);
				break;
			case Refer.ItemType.Hp:		// HP回復
				CatchHp(item.num);	// HP制御はそれぞれ違うので、ここで処理
				break;
			case Refer.ItemType.PassiveItem:		// パッシブアイテム
				result.passiveItemIds.Add(item.id);
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Counts how many entries in result.itemIds hold itemId, comparing through XorInt.value. It
	/// returns 0 when result is null or the list is empty. For itemIds [3,5,3] and itemId 3, it
	/// returns 2.
	/// </summary>
	public int GetCatchItemNum(int itemId) {
		int result = 0;
		if (this.result == null) {
			return result;
		}
		// The local counter is also named result, so the field is reached through this.
		List<XorInt> catchItem = this.result.itemIds;
		if (catchItem != null && catchItem.Count > 0) {
			// ToArray iterates a snapshot, so changes to the list during the loop do not affect
			// it.
			foreach (XorInt tempItemId in catchItem.ToArray()) {
				if (tempItemId.value == itemId) {
					result++;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// HP回復。プレイヤーと仲間すべて同じ回復率（ハートは違うので専用処理入れる）
	/// </summary>
	/// <param name="hp">回復量</param>
	void CatchHp(int hp) {
		// Without a leader, nothing is healed, not even the helpers, because the heal-up rate and
		// value are read from myChara.
		if (Singleton<CharacterManager>.I.myChara == null) {
			return;
		}
		
		// スキル回復率上昇
		float skillHealUpRate = Singleton<CharacterManager>.I.myChara.GetHealUpRate();
		// スキル回復量上昇
		int skillHealUpValue = Singleton<CharacterManager>.I.myChara.GetHealUpValue();

		// One HitData, targeting ALL with ADD_VALUE, is shared by every heal; the leader's heal-up
		// rate and value also apply to the helpers.
		AttackTable.HitData hitData = new AttackTable.HitData();
		hitData.value = hp;
		hitData.target = (int)(AttackTable.TargetType.ALL);
		hitData.type = (int)(AttackTable.HealType.ADD_VALUE);

		Character chara = Singleton<CharacterManager>.I.myChara;
		if (chara != null) {
			HealData healData = CreateHealDataWithCatchItem(hp, hitData, skillHealUpRate, skillHealUpValue, chara);
			// The leader's Heal gets two explicit true arguments, while the helpers below use the
			// defaults.
			chara.Heal(healData, true, true);
		}
		
		foreach (Character helper in Singleton<CharacterManager>.I.helpers) {
			if (helper != null) {
				HealData helperHealData = CreateHealDataWithCatchItem(hp, hitData, skillHealUpRate, skillHealUpValue, helper);
				helper.Heal(helperHealData);
			}
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.recover, false, 0.0f);
	}

	/// <summary>
	/// Builds the HealData for one target; the only value that differs between calls is target.
	/// </summary>
	private HealData CreateHealDataWithCatchItem(
		int hp,
		AttackTable.HitData hitData,
		float skillHealUpRate,
		int skillHealUpValue,
		StageObject target
		) {
		HealData healData = new HealData(
			hp,
			hitData,
			null,
			0,
			true,		// 単純なアイテムの回復なので、魔法扱い
			skillHealUpRate,
			skillHealUpValue,
			false,
			false,
			false,
			target
			);
		return healData;
	}

	/// <summary>
	/// Scenario quests go straight to the Area scene. Other quests show a failure logo, play the
	/// jingle and fade out. Inside the fade callback, the stage and characters are cleaned up
	/// before the scene changes.
	/// </summary>
	public void FailedQuest() {
		// ロケーション情報を決定しているのは保存上げておく（途中でゲーム落ちるので）
		Singleton<GlobalDataManager>.I.SaveAndClearInGameKey();
		InGameUI.gameObject.SetActive(false);

		float onCompleteInterval = 0.0f;
		if (Singleton<InGameManager>.I.IsScenario) {
			// onCompleteInterval stays 0 on this path because no fade is started.
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		} else {
			onCompleteInterval = 2.0f;
			// A quest-specific failure logo is preferred; the generic MissionFailed logo is the
			// fallback.
			if (CheckQuestLogo(QuestLogoType.Failed)) {
				SetupQuestLogo(QuestLogoType.Failed, false);
			} else {
				SetupLogo(LogoType.MissionFailed, false);
			}
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionfaild, false);
			Singleton<TransitionManager>.I.FadeOut(onCompleteInterval, 3.0f, null, () => {
				Singleton<StageManager>.I.Cleanup();
				Singleton<CharacterManager>.I.CleanupAllCharacter();
				if (Singleton<CoopManager>.I.IsCoop) {
					// In co-op, the match is stopped before the scene change; the destination is
					// chosen in StopMatch's callback.
					Singleton<CoopManager>.I.StopMatch(() => {
						// 戻す場所は、ゲームタイプで分ける
						if (Singleton<CoopManager>.I.gameType == CoopManager.GameType.Single2p) {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
						}
					});
				} else {
					Message.Common_msg[] hintMessages = {
						Message.Common_msg.HINT_61,
						Message.Common_msg.HINT_62,
						Message.Common_msg.HINT_63,
						Message.Common_msg.HINT_64,
					};
					// The stored counter picks the hint and is advanced right away. With a stored
					// 5, index 5 % 4 = 1 selects HINT_62, and 2 is stored for next time.
					int hintDisplayIndex = Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.questFailedHint % hintMessages.Length;
					Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.questFailedHint = (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.questFailedHint + 1) % hintMessages.Length;	// 次回ヒント
					Message.Common_msg hintCommonKey = hintMessages[hintDisplayIndex];
					// 失敗時のヒント表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(hintCommonKey), (Dialog.Result r) => {
						// realtimeSinceStartup is used, so this 0.25 s delay elapses even when
						// Time.timeScale is 0.
						StartCoroutine(WaitForSecondsIgnoreTimeScale(0.25f, () => {
							// オンライン時は戻る場所が違う
							if (Singleton<NetworkManager>.I.m_IsOnlineMode) {
								if (Singleton<CoopManager>.I.gameType == CoopManager.GameType.Single2p) {
									SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
								} else {
									SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
								}
							} else if (Singleton<GlobalDataManager>.I.isExploreQuest) {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
							} else if (IsInfinite) {
								SceneManager.ChangeDungeonScene();
							} else if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsBidGame) {
								SceneManager.ChangeOutGame(OutGameManager.Scene.BidGame);
							} else {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
							}
						}));
					}, false);
				}
			});
		}
	}

	public void RetryQuest()
	{
		// The callback is created once and kept in fai; later retries reuse the same delegate.
		if (fai == null)
		{
			fai = (bool isValid) => {
				// The scene reloads only when the version check reports true; otherwise the call
				// does nothing.
				if (isValid) {
					Util.GCCollect();
					SceneManager.ChangeScene(SceneManager.Scene.InGame);
				}
			};
		}
		var act = fai;

		StartCoroutine(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(this, act));
	}

	/// <summary>
	/// Waits in real time, checking at the end of each frame. With pauseTime at 0 or below, the
	/// loop never yields and onComplete runs on the first step of the coroutine.
	/// </summary>
	IEnumerator WaitForSecondsIgnoreTimeScale(float pauseTime, System.Action onComplete) {
		float pauseFinishTime = Time.realtimeSinceStartup + pauseTime;
		while (Time.realtimeSinceStartup < pauseFinishTime) {
			yield return new WaitForEndOfFrame();
		}
		if (onComplete != null) {
			onComplete();
		}
	}

	/// <summary>
	/// Resets the co-op ids first. Outside co-op, the leader skill comes from the temporary skill,
	/// or else from the first hand unit's card. Friend and helper-monster skills are then added as
	/// friend skills. In co-op, only the host's equipped card is used. Skills are appended to
	/// setLeaderSkillList, when given, in the order they are applied.
	/// </summary>
	private void SetupLeaderSkill(List<LeaderSkill> setLeaderSkillList = null) {
		CoopLeaderSkillId = 0;
		CoopLeaderSkillCardId = 0;
		// リーダースキル
		if (!Singleton<CoopManager>.I.IsCoop) {
			// 一時的なリーダスキルがあったら一時的なのを作成する
			LeaderSkill temporaryLeaderSkill = Singleton<GlobalDataManager>.I.TemporaryLeaderSkill;
			if (temporaryLeaderSkill != null) {
				if (setLeaderSkillList != null) {
					setLeaderSkillList.Add(temporaryLeaderSkill);
				}
				InGameLeaderSkill.SetupMyLeaderSkill(temporaryLeaderSkill);
				// The temporary skill is cleared after use, so only this one setup takes it
				// instead of the deck leader.
				Singleton<GlobalDataManager>.I.TemporaryLeaderSkill = null;
			} else {
				CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits[0].Card;
				// An lsId of -1 means the card has no leader skill, so nothing is applied.
				if (card.lsId != -1) {
					LeaderSkill leaderSkill = LeaderSkill.Create(card);
					if (setLeaderSkillList != null) {
						setLeaderSkillList.Add(leaderSkill);
					}
					InGameLeaderSkill.SetupMyLeaderSkill(leaderSkill);
				}
			}
			if (Singleton<GlobalDataManager>.I.m_HelperInfo != null) {
				// The helper's skill applies only if the helper is followed or ForceLeaderSkill is
				// set, and m_Helper is present.
				if (Singleton<GlobalDataManager>.I.m_HelperInfo.following || Singleton<GlobalDataManager>.I.m_HelperInfo.ForceLeaderSkill) {
					if ( Singleton<GlobalDataManager>.I.m_Helper != null ) {
						CardModel.Param card = Singleton<GlobalDataManager>.I.m_Helper.Card;
						if (card.lsId != -1) {
							LeaderSkill leaderSkill = LeaderSkill.Create(card);
							if (setLeaderSkillList != null) {
								setLeaderSkillList.Add(leaderSkill);
							}
							InGameLeaderSkill.SetupFriendLeaderSkill(leaderSkill);
						}
					}
				}
			}
			// ヘルパーモンスターのスキル
			if (Singleton<GlobalDataManager>.I.m_CurrentQuest != null && Singleton<GlobalDataManager>.I.m_CurrentQuest.IsMonsterHelperQuest && Singleton<GlobalDataManager>.I.m_HelperMonsterInfo != null) {
				LeaderSkill leaderSkill = LeaderSkill.Create(Singleton<GlobalDataManager>.I.m_HelperMonsterInfo.leaderSkill);
				if (setLeaderSkillList != null) {
					setLeaderSkillList.Add(leaderSkill);
				}
				InGameLeaderSkill.SetupFriendLeaderSkill(leaderSkill);
			}
		} else {
			// 協力の場合、ホストが選んだカードのLSが発生するのでホストのUserIdから設定
			int hostUserId = Singleton<CoopManager>.I.RoomInfo.userLobby.hostUserId;
			foreach (RoomModel.SlotInfo slot in Singleton<CoopManager>.I.RoomInfo.userLobby.slotInfos) {
				if (slot.userInfo == null) {
					continue;
				}
				// Only the host's slot is read; the host's skill is applied as a friend leader
				// skill.
				if (hostUserId != slot.userInfo.userId) {
					continue;
				}
				CardModel.Param card = null;
				if (Singleton<CoopManager>.I.IsCoop2p) {
					// In 2p co-op, the card is the one among the host's cards whose ucId matches
					// the first equipment; otherwise the single card must match the single
					// equipment.
					string equipdeckucid = slot.userInfo.equipments[0].ucid;
					foreach (var c in slot.userInfo.cards) {
						if (c.ucId == equipdeckucid) {
							card = c;
							break;
						}
					}
				} else {
					string equipdeckucid = slot.userInfo.equipment.ucid;
					if (slot.userInfo.card.ucId == equipdeckucid) {
						card = slot.userInfo.card;
					}
				}
				if (card != null && card.lsId != -1) {
					LeaderSkill leaderSkill = LeaderSkill.Create(card);
					if (setLeaderSkillList != null) {
						setLeaderSkillList.Add(leaderSkill);
					}
					InGameLeaderSkill.SetupFriendLeaderSkill(leaderSkill);
					CoopLeaderSkillId = card.lsId;
					CoopLeaderSkillCardId = card.cardId;
				}
				// The loop stops at the host's slot even when no card or skill was found there.
				break;
			}
		}
	}
	/// <summary>
	/// パーティスキルを設定します
	/// </summary>
	/// <param name="lsList">設定されているリーダースキルのリスト</param>
	private void SetupPartySkill(List<LeaderSkill> lsList) {
		// One InGameLeaderSkill is kept per party-skill uId. It is seeded with every skill in
		// lsList when first created, then gets that party skill. For lsList [A,B] and uIds
		// [1,1,2], entry 1 holds A,B,P1,P1' and entry 2 holds A,B,P2. lsList is read only when a
		// new entry is made.
		for (int i = 0; i < generate.partySkillInfo.Count; i++) {
			QuestGenerateModel.PartySkillInfo partySkill = generate.partySkillInfo[i];
			if (!InGamePartySkills.ContainsKey(partySkill.uId)) {
				InGameLeaderSkill i_gameLeaderSkills = new InGameLeaderSkill();
				for (int j = 0; j < lsList.Count; j++) {
					i_gameLeaderSkills.SetupPartySkill(lsList[j]);
				}
				InGamePartySkills.Add(partySkill.uId, i_gameLeaderSkills);
			}
			InGameLeaderSkill i_gameLeaderSkill = InGamePartySkills[partySkill.uId];
			i_gameLeaderSkill.SetupPartySkill(LeaderSkill.Create(partySkill));
		}
	}
	/// <summary>
	/// パーティ数による影響が有効かを判定
	/// </summary>
	/// <param name="skill">リーダースキル</param>
	/// <returns>パーティ数による影響が有効な場合: true, 無効な場合: false</returns>
	public bool IsValidPartyTargetLeaderSkill(LeaderSkill skill) {
		// Type None turns the party condition off.
		if(skill.partyTargetEffectUp.type == LeaderSkill.TargetTypeCategory.None) {
			return false;
		}
		int border = skill.partyTargetEffectUp.border;
		// Distinct types are counted, not matches, unless the category is EventType or border is
		// 0. With border 3 and weapons [1,1,2,4], the count is 3, so the condition holds.
		bool isTypeNum = (skill.partyTargetEffectUp.type != LeaderSkill.TargetTypeCategory.EventType && border != 0);
		int count = CountOfLeaderSkillTarget(skill.partyTargetEffectUp.type, skill.partyTargetEffectUp.targetType, isTypeNum);
		return (border <= count);
	}
	/// <summary>
	/// パーティ数に対する追加効果を取得
	/// </summary>
	/// <param name="skill">リーダースキル</param>
	/// <returns>追加補正量</returns>
	public int GetPartyConditionUpValue(LeaderSkill skill) {
		int border = skill.partyTargetEffectUp.border;
		bool isTypeNum = (skill.partyTargetEffectUp.type != LeaderSkill.TargetTypeCategory.EventType && border != 0);
		int count = CountOfLeaderSkillTarget(skill.partyTargetEffectUp.type, skill.partyTargetEffectUp.targetType, isTypeNum);
		// Each step past the border adds one more value; with border 3, count 4 and value 5, the
		// result is (4-3+1)*5 = 10. The result is positive only when count >= border, the test
		// IsValidPartyTargetLeaderSkill makes.
		return ((count - border + 1) * skill.partyTargetEffectUp.value);
	}

	/// <summary>
	/// パーティに含まれる指定条件を満たすカードの種類数を数えます
	/// </summary>
	/// <param name="category">条件の種類カテゴリー</param>
	/// <param name="type">条件の種類</param>
	/// <param name="isTypeNum">条件のtypeが番兵以下で種類数を数える場合はtrue</param>
	/// <returns>カードの種類数</returns>
	private int CountOfLeaderSkillTarget(LeaderSkill.TargetTypeCategory category, int type, bool isTypeNum) {
		// Gathers the cards to count. In 2p co-op, that is the own hand plus the buddy's units. In
		// 4-player co-op, it is the units of applied slots 0 to 3 with client info. Otherwise, it
		// is the own hand plus the helper.
		List<CardModel.Param> cards = new List<CardModel.Param>();
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p) {
			foreach (var unit in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
				cards.Add(unit.Card);
			}
			if (Singleton<CoopManager>.I.buddyInfo != null) {
				foreach (var unit in Singleton<CoopManager>.I.buddyInfo.UnitParams) {
					cards.Add(unit.Card);
				}
			}
		} else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4) {
			for (int i = 0; i < 4; i++) {
				if (Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED) {
					continue;
				}
				CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
				if (clientInfo == null) {
					continue;
				}
				UnitModel.Param unit = clientInfo.UnitParam;
				if (unit == null) {
					continue;
				}
				cards.Add(unit.Card);
			}
		} else {
			foreach (var unit in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
				cards.Add(unit.Card);
			}
			UnitModel.Param supporter = Singleton<GlobalDataManager>.I.m_Helper;
			if (supporter != null) {
				cards.Add(supporter.Card);
			}
		}
		int result = 0;
		if (isTypeNum) {
			// Distinct mode ignores the type argument. Each card gives one type, or two for
			// tribes, and a type counts the first time it is seen. Tribes (2,3) and (3,5) give 3.
			// The All category leaves type1 at -1, so it counts 0 here.
			List<int> typeFlags = new List<int>(cards.Count);
			for (int i = 0; i < cards.Count; i++) {
				int type1 = -1;
				int type2 = -1;
				CardModel.Param card = cards[i];
				switch (category) {
				case LeaderSkill.TargetTypeCategory.WeaponType:
					type1 = (int)card.WeaponType;
					break;
				case LeaderSkill.TargetTypeCategory.TribeType:
					type1 = card.tribeType1;
					type2 = card.tribeType2;
					break;
				case LeaderSkill.TargetTypeCategory.EventType:
					type1 = card.eventType;
					break;
				case LeaderSkill.TargetTypeCategory.ElementType:
					// This continue skips to the next card, so element-less cards add nothing.
					if (card.elementType == 0) {	// 無属性はElementではない
						continue;
					}
					type1 = card.elementType;
					break;
				}
				if (type1 >= 0 && !typeFlags.Contains(type1)) {
					result++;
					typeFlags.Add(type1);
				}
				if (type2 >= 0 && !typeFlags.Contains(type2)) {
					result++;
					typeFlags.Add(type2);
				}
			}
		} else {
			// Match mode counts cards whose field equals type. TribeType uses IsTribe, All counts
			// every card, and element-less cards are skipped.
			for (int i = 0; i < cards.Count; i++) {
				var card = cards[i];
				switch (category) {
				case LeaderSkill.TargetTypeCategory.WeaponType:
					if ((int)card.WeaponType == type) {
						result++;
					}
					break;
				case LeaderSkill.TargetTypeCategory.TribeType:
					if (card.IsTribe(type)) {
						result++;
					}
					break;
				case LeaderSkill.TargetTypeCategory.EventType:
					if (card.eventType == type) {
						result++;
					}
					break;
				case LeaderSkill.TargetTypeCategory.ElementType:
					if (card.elementType == 0) {	// 無属性はElementではない
						continue;
					}
					if (card.elementType == type) {
						result++;
					}
					break;
				case LeaderSkill.TargetTypeCategory.All:
					result++;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Collects the enemies of one stage in a group; a groupId of -1 returns all of them, in stage
	/// order.
	/// </summary>
	public List<Enemy> GetEnemyDatasFromGroup(int stageId, int groupId) {
		Stage stage = stages[stageId];
		List<Enemy> results = new List<Enemy>();
		for (int j = 0; j < stage.enemies.Count; j++) {
			InGameManager.Enemy enemy = stage.enemies[j];
			if (groupId != -1 && enemy.data.group != groupId) {
				continue;
			}
			results.Add(enemy);
		}

		return results;
	}

	
	/// <summary>
	/// Does nothing while a character message dialog is waiting. The shown time is remainingTime -
	/// nowTime, or 0 when nowTime is negative; remainingTime 180 and nowTime 30 give 150. The first
	/// matching mode branch picks the display.
	/// </summary>
	public void DrawRemainingTime(float nowTime, float remainingTime) {
		if (isWaitCharacterMessageDialog) { return; }
		
		float drawRemainingTime = 0;
		if (nowTime >= 0.0f) {
			drawRemainingTime = remainingTime - nowTime;
		}

		if (IsTimeAttack || IsMonthlyBoss || IsMonthlySeriesBoss || HasHpGauge) {
			// ゲームオーバーならタイマーが残っていることがあるので、見えないフラグを一度送る
			if (InGameManager.I.IsMissionFinished()) {
				InGameUI.DrawRemainingTime(drawRemainingTime, true); // ゲームオーバーならtrue
			} else {
				// The TimeAttack background is used only when none of monthly boss, monthly series
				// boss or HP gauge applies.
				string backgroundTimerType = (!IsMonthlyBoss && !IsMonthlySeriesBoss && !HasHpGauge) ? "TimeAttack" : "MonthlyBoss";
				InGameUI.DrawRemainingTime_TimeAttack(drawRemainingTime, backgroundTimerType);
			}
		} else if ( IsTowerAttack || IsTowerTimeAttack ) {
			// ゲームオーバーならタイマーが残っていることがあるので、見えないフラグを一度送る
			if (InGameManager.I.IsMissionFinished()) {
				InGameUI.DrawRemainingTime(drawRemainingTime, true); // ゲームオーバーならtrue
			} else {
				int floorLv = TowerAttackFloorLevel;
				InGameUI.DrawRemaining_TowerAttack(drawRemainingTime, floorLv);
			}
		} else if (IsRacing) {
			// ゲームオーバーならタイマーが残っていることがあるので、見えないフラグを一度送る
			if (InGameManager.I.IsMissionFinished()) {
				InGameUI.DrawRemainingTime(drawRemainingTime, true); // ゲームオーバーならtrue
			} else {
				int lapNum = RacingLap;
				InGameUI.DrawRemaining_Racing(drawRemainingTime, lapNum);
			}
		} else if (IsInfinite) {
			// 無限ダンジョン時。
			if (InGameManager.I.IsMissionFinished()) {
				InGameUI.Draw_InfiniteDungeon(GetCurrentStageData().data.dFloor.txt);
			} else {
				// A time of 0 or less is passed as -1 so that no timer is drawn.
				if (drawRemainingTime <= 0.0f) {
					InGameUI.DrawRemainingTime(-1.0f, false);	// 制限時間ゼロの場合、表示しないように
				} else {
					InGameUI.DrawRemainingTime(drawRemainingTime, false);
				}
				InGameUI.Draw_InfiniteDungeon(GetCurrentStageData().data.dFloor.txt);
			}
		} else if (IsEventTower) {
			// 期間限定タワーの場合
			InGameUI.Draw_InfiniteDungeon(GetCurrentStageData().data.dFloor.txt);
			if (drawRemainingTime <= 0.0f) {
				InGameUI.DrawRemainingTime(-1.0f, false);	// 制限時間ゼロの場合、表示しないように
			} else {
				InGameUI.DrawRemainingTime(drawRemainingTime, false);
			}
		} else {
			InGameUI.DrawRemainingTime(drawRemainingTime, false);
		}
	}

	/// <summary>
	/// Uses the same time calculation as DrawRemainingTime, but always draws the MonthlyBoss style
	/// regardless of mode.
	/// </summary>
	public void DrawRemainingTimeAttack(float nowTime, float remainingTime) {
		if (isWaitCharacterMessageDialog) { return; }

		float drawRemainingTime = 0;
		if (nowTime >= 0.0f) {
			drawRemainingTime = remainingTime - nowTime;
		}
		if (InGameManager.I.IsMissionFinished()) {
			InGameUI.DrawRemainingTime(drawRemainingTime, true); // ゲームオーバーならtrue
		} else {
			InGameUI.DrawRemainingTime_TimeAttack(drawRemainingTime, "MonthlyBoss");
		}
	}
	
	private Character PopUserPlayer(UnitModel.Param unit, Transform startTransform, bool isTouchWarpBox) {
		
		Vector3 startPosition = startTransform.position;
		Quaternion startRotation = startTransform.rotation;
		// 箱に触れたなら初期地点からワープさせる
		if (isTouchWarpBox) {
			// A warp-box start moves the player back by the box depth plus 0.42 along the reversed
			// forward, and turns it 180 degrees. With forward (0,0,1) and scale z 1, the start
			// moves by (0,0,-1.42).
			startPosition += (-startTransform.forward).normalized * (startTransform.localScale.z + 0.42f);
			startRotation *= Quaternion.Euler(0, 180, 0);
		}
		Singleton<CharacterManager>.I.myChara = Singleton<CharacterManager>.I.PopUserPlayer<UserController>(unit, startPosition, startRotation);
		// The cast assumes PopUserPlayer created a UserController, as its type argument asks.
		UserController userController = (UserController)Singleton<CharacterManager>.I.myChara.controller;
		userController.virtualStick = virtualStick;
		if (Singleton<CoopManager>.I.IsCoop) {
			// In co-op, the local player is marked ORIGINAL and sends its position every 3 seconds
			// through the added emitter.
			Singleton<CharacterManager>.I.myChara.CoopMode = StageObject.CoopModeType.ORIGINAL;
			// 自動送信用を追加
			SyncPositionEventEmitter i_sync = Singleton<CharacterManager>.I.myChara.gameObject.AddComponent<SyncPositionEventEmitter>();
			i_sync.EmissionInterval = 3f;
		}
		return Singleton<CharacterManager>.I.myChara;
	}
}
