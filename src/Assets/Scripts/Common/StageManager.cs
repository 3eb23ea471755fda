/*
 * Drives how a stage looks and sounds, and where players stand on it. ApplyEnvironment sets up the
 * sky and cloud domes, fog, global shader colors, the screen and space effects and the projector
 * from the stage's environment record. UpdateEnvironment then keeps these in step with the camera,
 * using the backGroundMulColor and skillMulColor fields that ApplyEnvironment resets. Music comes
 * from a list of BgmObject entries. ChangeBGM and ResetBGM add and remove entries, and PlayBGM
 * picks the winning entry or falls back to the stage's own track; m_isPlayingBGM decides whether a
 * removal restarts playback. The rest builds invisible boundary walls, computes start and respawn
 * positions, finds tournament ghost markers and forwards puppet and revive requests, broadcasting
 * them in co-op.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class StageManager : Singleton<StageManager>
{
	/// <summary>
	/// When the stage has no environment record, this returns at once and leaves every dome, color
	/// and effect from the previous call as it was.
	/// </summary>
	public void ApplyEnvironment(StageData data)
	{
		GlobalDataManager.StageEnvironment env = GetEnvironment(data);
		if (env == null)
		{
			return;
		}
		if (env.isSkyDome)
		{
			// An existing sky dome is reused, but its top and horizontal colors are set again on
			// every call.
			if (skyDome == null)
			{
				skyDome = CreateSkyDome();
			}
			skyDome.GetComponent<SkyDome>().SetTopColor(env.topColor);
			skyDome.GetComponent<SkyDome>().SetHorizontalColor(env.backColor);
		}
		else
		{
			DestroySkyDome();
		}
		if (env.isCloudDome)
		{
			if (cloudDome == null)
			{
				// CreateCloudDome assigns the cloudDome field itself, so its return value is not
				// needed here.
				CreateCloudDome();
			}
		}
		else
		{
			DestroyCloudDome();
		}
		// IsRenderingAll gates the fog, the screen effect and the projector texture. When it is
		// false, fog is forced off whatever the record says.
		bool isRenderingAll = Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll;
		if (isRenderingAll)
		{
			RenderSettings.fog = env.isFog;
		}
		else
		{
			RenderSettings.fog = false;
		}
		// Mode and density are set even when fog is off, so fog that is turned on later already
		// uses them.
		RenderSettings.fogMode = FogMode.ExponentialSquared;
		RenderSettings.fogDensity = 0.03f;
		SetBackGroundColor(env.backColor);
		defaultMulColor = env.mulColor;
		// The background multiply color starts equal to the default one and skill tint is reset to
		// white, which clears any tint left over from before.
		backGroundMulColor = defaultMulColor;
		skillMulColor = Color.white;
		Shader.SetGlobalColor(DefaultMulColorName, defaultMulColor);
		Shader.SetGlobalColor(BackGroundMulColorName, backGroundMulColor);
		Shader.SetGlobalColor(SkillMulColorName, skillMulColor);
		Shader.SetGlobalColor(SkyTopColorName, env.topColor);
		Shader.SetGlobalColor(HorizontalColorName, env.backColor);
		if (FieldModel != null)
		{
			// x and y carry the map chip sizes, and z and w carry the sizes plus outsideSize on
			// both sides. With mapChipXSize 10 and outsideSize 3, x is 10 and z is 16.
			Shader.SetGlobalVector("_FieldSizeInfo", new Vector4(FieldModel.mapChipXSize * 2 * 0.5f, FieldModel.mapChipZSize * 2 * 0.5f, (FieldModel.mapChipXSize + FieldModel.outsideSize * 2) * 2 * 0.5f, (FieldModel.mapChipZSize + FieldModel.outsideSize * 2) * 2 * 0.5f));
		}
		// The name comparison works because the clone suffix is stripped from the instance name at
		// creation, so it matches the prefab name. A different prefab name discards the old
		// instance.
		if (environmentScreenEffect != null && environmentScreenEffect.name != env.screenPrefabName)
		{
			UnityEngine.Object.Destroy(environmentScreenEffect);
			environmentScreenEffect = null;
		}
		if (!string.IsNullOrEmpty(env.screenPrefabName) && isRenderingAll)
		{
			if (environmentScreenEffect == null)
			{
				environmentScreenEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/EnvironmentScreenEffect/" + env.screenPrefabName));
				environmentScreenEffect.name = Util.GetWithoutClone(environmentScreenEffect.name);
				environmentScreenEffect.transform.parent = Singleton<UIManager>.I.UIEnvironmentScreenEffect.transform;
				// The effect is parented under the UI's environment screen effect node at local z
				// 3 with unit scale.
				environmentScreenEffect.transform.localPosition = new Vector3(0f, 0f, 3f);
				environmentScreenEffect.transform.localScale = Vector3.one;
			}
		}
		else if (environmentScreenEffect != null)
		{
			UnityEngine.Object.Destroy(environmentScreenEffect);
			environmentScreenEffect = null;
		}
		// This runs before the FieldModel check, so the space effect is applied even when no field
		// model exists.
		SetEnvironmentEffect(env);
		if (FieldModel == null)
		{
			return;
		}
		FieldModel.UpdateMaterials(data);
		if (!string.IsNullOrEmpty(env.projectorName) && isRenderingAll)
		{
			// The projector alpha comes from projectorColor's own alpha channel.
			SetProjectorColor(env.projectorColor, env.projectorColor.a);
			FieldModel.SetupProjectorTexture((Texture2D)Resources.Load("Common/Models/" + env.projectorName));
			// Both axes scroll at the same speed. A projectorSpeed of 0.5 gives a velocity of
			// (0.5, 0.5).
			FieldModel.ProjectorVelosity = Vector2.one * env.projectorSpeed;
			FieldModel.ResetProjectorRect();
		}
		else
		{
			FieldModel.SetupProjectorTexture(null);
		}
	}

	/// <summary>
	/// The effect id is the stage's spaceEffectId unless an active terrain effect overrides it. A
	/// terrain effect also forces display even when IsRenderingAll is off. An effect with the same
	/// Id is kept, and -1 means no effect.
	/// </summary>
	public void SetEnvironmentEffect(GlobalDataManager.StageEnvironment env)
	{
		bool showEffect = Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll;
		int effectId = env.spaceEffectId;
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.terrainEffectData.IsActive)
		{
			effectId = Singleton<InGameManager>.I.terrainEffectData.TerrainEffectId;
			showEffect = true;
		}
		if (environmentEffect != null && environmentEffect.Id != effectId)
		{
			Singleton<EffectManager>.I.Destroy(environmentEffect, true);
			environmentEffect = null;
		}
		if (effectId != -1 && showEffect)
		{
			if (environmentEffect == null)
			{
				// The effect is created under fieldRoot. UpdateEnvironment later moves it to the
				// camera's look position.
				environmentEffect = Singleton<EffectManager>.I.Create(effectId, Singleton<StageManager>.I.fieldRoot.transform);
			}
		}
		else if (environmentEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(environmentEffect, true);
			environmentEffect = null;
		}
	}

	public void SetProjectorColor(Color col, float alpha)
	{
		// Without a FieldModel the color request is dropped silently.
		if (FieldModel != null)
		{
			FieldModel.SetupProjectorColor(col, alpha);
		}
	}

	private void UpdateEnvironment()
	{
		if (Singleton<CameraManager>.IsValid())
		{
			// Rotating forward by minus half the vertical field of view about x tilts it up to the
			// top edge of the view. With the camera pitched down 40 degrees and fov 60, the top
			// edge is 10 degrees below the horizon, so y is negative and both domes are hidden.
			Vector3 normalized = (Singleton<CameraManager>.I.root3D.transform.rotation * Quaternion.Euler(0f - Singleton<CameraManager>.I.root3D.fieldOfView / 2f, 0f, 0f) * Vector3.forward).normalized;
			if (normalized.y < 0f)
			{
				if (cloudDome != null)
				{
					cloudDome.SetActive(false);
				}
				if (skyDome != null)
				{
					skyDome.renderer.enabled = false;
				}
			}
			else
			{
				if (cloudDome != null)
				{
					cloudDome.SetActive(true);
				}
				if (skyDome != null)
				{
					skyDome.renderer.enabled = true;
				}
			}
			// m_LightDirection is treated as relative to the camera: it is rotated into world
			// space, and w is 0 because it is a direction.
			Vector3 lightDirection = m_LightDirection;
			lightDirection = Singleton<CameraManager>.I.root3D.transform.rotation * lightDirection;
			Singleton<GraphicsManager>.I.lightDirection = new Vector4(lightDirection.x, lightDirection.y, lightDirection.z, 0f);
			if (Map != null)
			{
				GlobalDataManager.StageEnvironment environment = GetEnvironment();
				// The colors are multiplied per channel. A backColor of (0.5, 0.6, 0.8) times a
				// mul of 0.5 gray gives (0.25, 0.3, 0.4).
				Singleton<CameraManager>.I.root3D.backgroundColor = backGroundMulColor * environment.backColor;
			}
			if (environmentEffect != null)
			{
				FieldCamera fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
				environmentEffect.Position = fieldCamera.lookPosition;
			}
			MightActiveEnvironmentScreenEffect();
		}
		// The fog color uses the same product and is updated even when no CameraManager is valid.
		if (RenderSettings.fog && Map != null)
		{
			GlobalDataManager.StageEnvironment environment = GetEnvironment();
			RenderSettings.fogColor = backGroundMulColor * environment.backColor;
		}
		// The background and skill multiply colors are pushed to the shaders on every call, so
		// changes made to these fields elsewhere reach the shaders here.
		Shader.SetGlobalColor(BackGroundMulColorName, backGroundMulColor);
		Shader.SetGlobalColor(SkillMulColorName, skillMulColor);
	}

	/// <summary>
	/// The screen effect is hidden whenever any CameraAnimePlayer on the 3D camera is enabled. It
	/// is shown when there are none or all are disabled, because the loop breaks at the first
	/// enabled one after setting it inactive.
	/// </summary>
	private void MightActiveEnvironmentScreenEffect()
	{
		if (environmentScreenEffect == null)
		{
			return;
		}
		if (Singleton<CameraManager>.I.root3D == null)
		{
			return;
		}
		CameraAnimePlayer[] components = Singleton<CameraManager>.I.root3D.GetComponents<CameraAnimePlayer>();
		if (components.Length <= 0)
		{
			environmentScreenEffect.SetActive(true);
			return;
		}
		for (int i = 0; i < components.Length; i++)
		{
			CameraAnimePlayer cameraAnimePlayer = components[i];
			if (cameraAnimePlayer.enabled)
			{
				environmentScreenEffect.SetActive(false);
				break;
			}
			environmentScreenEffect.SetActive(true);
		}
	}

	/// <summary>
	/// The first matching source wins. First comes a passive item skill BGM that is allowed to
	/// change music and is enabled in options. Then comes co-op resonance music (boss or normal by
	/// map.IsBoss), then the default track for GT co-op. Last, hard mode outside events uses
	/// DefaultBgmID2, and everything else uses DefaultBgmID.
	/// </summary>
	public string GetBgmId(StageData map)
	{
		QuestGenerateModel.QuestPassiveItemSkillInfo questPassiveItemSkillInfo = Singleton<InGameManager>.I.generate.questPassiveItemSkillInfo;
		if (questPassiveItemSkillInfo != null && questPassiveItemSkillInfo.notChangeBgm == 0 && !string.IsNullOrEmpty(questPassiveItemSkillInfo.bgm) && UIPassiveSkillItemBgmOption.IsPlayBgm())
		{
			return questPassiveItemSkillInfo.bgm;
		}
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.HasCoopResonanceBGM(map.IsBoss))
		{
			return (!map.IsBoss) ? Singleton<CoopManager>.I.QuestData.crdGrpEffct.bgmId : Singleton<CoopManager>.I.QuestData.crdGrpEffct.bossBgmId;
		}
		if (Singleton<CoopManager>.IsValid() && (Singleton<CoopManager>.I.IsGTCoop2p || Singleton<CoopManager>.I.IsGTCoop4))
		{
			return map.DefaultBgmID;
		}
		if (Singleton<InGameManager>.I.IsHardMode() && !Singleton<InGameManager>.I.IsEventMode())
		{
			return map.DefaultBgmID2;
		}
		return map.DefaultBgmID;
	}

	/// <summary>
	/// The returned object is the handle that ResetBGM needs later to remove this request.
	/// </summary>
	public BgmObject ChangeBGM(string bgmName, BgmObject.Priority priority = BgmObject.Priority.OtherBuff, bool loop = true)
	{
		BgmObject bgmObject = new BgmObject
		{
			name = bgmName,
			loop = loop,
			priority = priority
		};
		m_bgmObjects.Add(bgmObject);
		PlayBGM();
		return bgmObject;
	}

	/// <summary>
	/// Playback restarts only when music is marked as playing, so music stopped through StopBGM
	/// stays stopped. Removing an object that is not in the list changes nothing.
	/// </summary>
	public void ResetBGM(BgmObject obj)
	{
		m_bgmObjects.Remove(obj);
		if (m_isPlayingBGM)
		{
			PlayBGM();
		}
	}

	public void StopBGM(float delay = 0f)
	{
		// Clearing the flag stops a later ResetBGM from restarting music.
		m_isPlayingBGM = false;
		Singleton<SoundManager>.I.StopBGM(delay);
	}

	/// <summary>
	/// Priorities are checked in the order Enum.GetValues returns them, which is by underlying
	/// value. The first priority that has any entry wins, and within it the most recently added
	/// entry. Say A and then B are both added at OtherBuff: B plays, and removing B makes ResetBGM
	/// play A. With no entries, the stage track from GetBgmId(Map) plays by index.
	/// </summary>
	public void PlayBGM()
	{
		m_isPlayingBGM = true;
		foreach (BgmObject.Priority item in Enum.GetValues(typeof(BgmObject.Priority)))
		{
			BgmObject.Priority p = item;
			BgmObject bgmObject = m_bgmObjects.LastOrDefault((BgmObject o) => o.priority == p);
			if (bgmObject != null)
			{
				Singleton<SoundManager>.I.Play(bgmObject.name, bgmObject.loop, null, false);
				return;
			}
		}
		Singleton<SoundManager>.I.Play(Singleton<SoundManager>.I.GetBGMIndex(GetBgmId(Map)), true, null, false, -1f);
	}

	[Obsolete]
	public void PlayBGM(float delay)
	{
		// With a positive delay, the coroutine sets m_isPlayingBGM only when the wait ends.
		if (delay > 0f)
		{
			StartCoroutine(PlayBGMDelay(delay));
		}
		else
		{
			PlayBGM();
		}
	}

	private IEnumerator PlayBGMDelay(float sec)
	{
		yield return new WaitForSeconds(sec);
		PlayBGM();
	}

	/// <summary>
	/// A stage start track plays directly and bypasses the BgmObject list. The flag is still set,
	/// so a later ResetBGM switches to the list or stage track.
	/// </summary>
	public void PlayStageInBGM()
	{
		if (CurrentStage.IsExistStageStartBGM)
		{
			m_isPlayingBGM = true;
			Singleton<SoundManager>.I.Play(CurrentStage.data.startBgm, true, null, false);
		}
		else
		{
			PlayBGM();
		}
	}

	public GameObject CreateCloudDome()
	{
		// Any existing dome is destroyed first. If the prefab fails to load, the method returns
		// null and cloudDome stays null.
		DestroyCloudDome();
		UnityEngine.Object original = Singleton<ResourceManager>.I.Load(AssetModel.PlacementObject.GetPrefabAssetPath(50));
		if (original == null)
		{
			return null;
		}
		cloudDome = (GameObject)UnityEngine.Object.Instantiate(original);
		cloudDome.transform.parent = fieldRoot.transform;
		return cloudDome;
	}

	public void DestroyCloudDome()
	{
		if (cloudDome != null)
		{
			UnityEngine.Object.Destroy(cloudDome);
			cloudDome = null;
		}
	}

	public GameObject CreateSkyDome()
	{
		// Any existing sky dome is replaced.
		DestroySkyDome();
		skyDome = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/SkyDome"));
		skyDome.transform.parent = fieldRoot.transform;
		return skyDome;
	}

	public void DestroySkyDome()
	{
		if (skyDome != null)
		{
			UnityEngine.Object.Destroy(skyDome);
			skyDome = null;
		}
	}

	/// <summary>
	/// The method builds four cube walls on the StageCharaHit layer under one root attached to
	/// fieldRoot. Their renderers are disabled, so only their colliders act.
	/// </summary>
	private GameObject CreateFieldStopper()
	{
		GameObject stopperRoot = new GameObject();
		stopperRoot.layer = LayerMask.NameToLayer("StageCharaHit");
		stopperRoot.name = "StopperRoot";
		stopperRoot.transform.parent = fieldRoot.transform;
		GameObject rightStopper = GameObject.CreatePrimitive(PrimitiveType.Cube);
		// The transform is set before parenting, so the position is in world space, and Unity
		// keeps that world position when the parent is assigned.
		SetStopperTransform(rightStopper, StopperType.RightStopper);
		rightStopper.layer = LayerMask.NameToLayer("StageCharaHit");
		rightStopper.transform.parent = stopperRoot.transform;
		rightStopper.name = "RightStopper";
		rightStopper.renderer.enabled = false;
		GameObject leftStopper = GameObject.CreatePrimitive(PrimitiveType.Cube);
		SetStopperTransform(leftStopper, StopperType.LeftStopper);
		leftStopper.layer = LayerMask.NameToLayer("StageCharaHit");
		leftStopper.transform.parent = stopperRoot.transform;
		leftStopper.name = "LeftStopper";
		leftStopper.renderer.enabled = false;
		GameObject upperStopper = GameObject.CreatePrimitive(PrimitiveType.Cube);
		SetStopperTransform(upperStopper, StopperType.UpperStopper);
		upperStopper.layer = LayerMask.NameToLayer("StageCharaHit");
		upperStopper.transform.parent = stopperRoot.transform;
		upperStopper.name = "UpperStopper";
		upperStopper.renderer.enabled = false;
		GameObject bottomStopper = GameObject.CreatePrimitive(PrimitiveType.Cube);
		SetStopperTransform(bottomStopper, StopperType.BottomStopper);
		bottomStopper.layer = LayerMask.NameToLayer("StageCharaHit");
		bottomStopper.transform.parent = stopperRoot.transform;
		bottomStopper.name = "BottomStopper";
		bottomStopper.renderer.enabled = false;
		return stopperRoot;
	}

	/// <summary>
	/// Each wall is 1 unit thick and 10 high, centered at y 5, and sits just outside the field,
	/// which spans plus or minus the map chip size on each axis. With mapChipXSize 10 and
	/// mapChipZSize 8, the right wall is at x 10.5 with scale (1, 10, 16), and the upper wall is at
	/// z 8.5 with scale (20, 10, 1).
	/// </summary>
	private void SetStopperTransform(GameObject obj, StopperType stopperType)
	{
		switch (stopperType)
		{
		case StopperType.RightStopper:
			obj.transform.position = new Vector3((float)(2 * fieldModel.mapChipXSize) / 2f + 0.5f, 5f, 0f);
			obj.transform.localScale = new Vector3(1f, 10f, 2 * fieldModel.mapChipZSize);
			break;
		case StopperType.LeftStopper:
			obj.transform.position = new Vector3((float)(-2 * fieldModel.mapChipXSize) / 2f - 0.5f, 5f, 0f);
			obj.transform.localScale = new Vector3(1f, 10f, 2 * fieldModel.mapChipZSize);
			break;
		case StopperType.UpperStopper:
			obj.transform.position = new Vector3(0f, 5f, (float)(2 * fieldModel.mapChipZSize) / 2f + 0.5f);
			obj.transform.localScale = new Vector3(2 * fieldModel.mapChipXSize, 10f, 1f);
			break;
		case StopperType.BottomStopper:
			obj.transform.position = new Vector3(0f, 5f, (float)(-2 * fieldModel.mapChipZSize) / 2f - 0.5f);
			obj.transform.localScale = new Vector3(2 * fieldModel.mapChipXSize, 10f, 1f);
			break;
		}
	}

	/// <summary>
	/// Friendship ghosts get no minimap cursor. The local character gets the User cursor and every
	/// other character gets Friend.
	/// </summary>
	private void AttachCharacters(List<Character> charas)
	{
		foreach (Character chara in charas)
		{
			if (chara.IsFriendshipGhost)
			{
				continue;
			}
			if (chara == Singleton<CharacterManager>.I.myChara)
			{
				Singleton<InGameManager>.I.InGameUI.MiniMap.AddChara(chara, MiniMap.CursorType.User);
			}
			else
			{
				Singleton<InGameManager>.I.InGameUI.MiniMap.AddChara(chara, MiniMap.CursorType.Friend);
			}
		}
	}

	private void AddCharactersToIdMap(List<Character> charas)
	{
		foreach (Character chara in charas)
		{
			AddStageObjectToIdMap(chara);
		}
	}

	/// <summary>
	/// A null start transform moves nobody. Each present player takes the start rotation and is
	/// placed at the start position plus an offset. Dead players are moved but not set idle. Helper
	/// monsters are repositioned after the loop.
	/// </summary>
	private void ResetPositionPlayers(Transform startTransform, bool isTouchWarpBox)
	{
		if (startTransform == null)
		{
			return;
		}
		for (int i = 0; i < Singleton<InGameManager>.I.players.Length; i++)
		{
			Player player = Singleton<InGameManager>.I.players[i];
			if (player == null)
			{
				continue;
			}
			Vector3 vector = Vector3.zero;
			player.myTransform.rotation = startTransform.rotation;
			if (Singleton<CoopManager>.I.IsCoop)
			{
				bool flag = false;
				// On the room owner, slots other than its own get index 1. On a guest, its own
				// slot gets index 1.
				flag = ((!Singleton<CoopManager>.I.IsRoomOwner()) ? Singleton<CoopManager>.I.IsMyChara(player.PlayerSlotNo) : (!Singleton<CoopManager>.I.IsMyChara(player.PlayerSlotNo)));
				if (Singleton<CoopManager>.I.IsCoop2p)
				{
					if (isTouchWarpBox)
					{
						// At a warp box the player steps back behind it by its z scale plus 0.42
						// and turns around. A scale.z of 2 moves them 2.42 units along minus
						// forward.
						vector = (-startTransform.forward) * (startTransform.localScale.z + 0.42f);
						player.myTransform.rotation *= Quaternion.Euler(0f, 180f, 0f);
					}
					vector += startTransform.rotation * RESET_COOP2P_POSITION_MOVE_DISTNACE_BASES[(!flag) ? 0 : 1];
				}
				else
				{
					// Co-op games other than the 2p case index the offset table by the loop index,
					// rotated by the start rotation.
					vector = startTransform.rotation * RESET_COOP_POSITION_MOVE_DISTNACE_BASES[i];
				}
			}
			else if (isTouchWarpBox)
			{
				vector = (-startTransform.forward) * (startTransform.localScale.z + 0.42f);
				// Outside co-op, slot 4 and plural helpers are shifted by the helper vector. It is
				// added at a warp box and subtracted otherwise.
				if (i == 4 || (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.CheckPluralHelper(i)))
				{
					vector += RESET_HELPER_POSITION_VECTOR;
				}
				player.myTransform.rotation *= Quaternion.Euler(0f, 180f, 0f);
			}
			else if (i == 4 || (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.CheckPluralHelper(i)))
			{
				vector = -RESET_HELPER_POSITION_VECTOR;
			}
			player.myTransform.position = startTransform.position + vector;
			// TargetRotate is synced so the player does not turn back toward an older heading.
			player.TargetRotate = player.myTransform.rotation;
			if (player.IsDead())
			{
				continue;
			}
			player.Idle();
			CharacterStatusSummonsMonster characterStatusSummonsMonster = player.GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;
			if (characterStatusSummonsMonster != null)
			{
				characterStatusSummonsMonster.SetupTransform(player.myTransform);
			}
		}
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.ResetHelperMonsterPosition();
		}
	}

	/// <summary>
	/// This computes the same offsets as ResetPositionPlayers for one player, but returns only a
	/// position. The first event with id 9994 replaces the start transform, while isTouchWarpBox
	/// still comes from GetStartTransform. A quest with respawnType 1, or no transform, keeps the
	/// player where they are.
	/// </summary>
	public Vector3 GetResetPosition(Player player)
	{
		bool isTouchWarpBox = false;
		Transform transform = GetStartTransform(out isTouchWarpBox);
		for (int i = 0; i < stageObjects.Count; i++)
		{
			StageEvent stageEvent = stageObjects[i] as StageEvent;
			if (!(stageEvent == null) && stageEvent.EventID == 9994)
			{
				transform = stageEvent.myTransform;
				break;
			}
		}
		if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest != null && Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.respawnType == 1)
		{
			return player.myTransform.position;
		}
		if (transform == null)
		{
			return player.myTransform.position;
		}
		Vector3 vector = Vector3.zero;
		if (Singleton<CoopManager>.I.IsCoop)
		{
			bool flag = false;
			flag = ((!Singleton<CoopManager>.I.IsRoomOwner()) ? Singleton<CoopManager>.I.IsMyChara(player.PlayerSlotNo) : (!Singleton<CoopManager>.I.IsMyChara(player.PlayerSlotNo)));
			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				if (isTouchWarpBox)
				{
					vector = (-transform.forward) * (transform.localScale.z + 0.42f);
				}
				vector += transform.rotation * RESET_COOP2P_POSITION_MOVE_DISTNACE_BASES[(!flag) ? 0 : 1];
			}
			else
			{
				// Here the 4-player table is indexed by the player's slot number.
				vector = transform.rotation * RESET_COOP_POSITION_MOVE_DISTNACE_BASES[player.PlayerSlotNo];
			}
		}
		else
		{
			int playerSlotNo = player.PlayerSlotNo;
			if (isTouchWarpBox)
			{
				vector = (-transform.forward) * (transform.localScale.z + 0.42f);
				if (playerSlotNo == 4 || (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.CheckPluralHelper(playerSlotNo)))
				{
					vector += RESET_HELPER_POSITION_VECTOR;
				}
			}
			else if (playerSlotNo == 4 || (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.CheckPluralHelper(playerSlotNo)))
			{
				vector = -RESET_HELPER_POSITION_VECTOR;
			}
		}
		return transform.position + vector;
	}

	/// <summary>
	/// A startEventId of -1 uses playerStart. Otherwise the first StageEvent with that id is used,
	/// and the flag tells whether it is a TouchWarpBox. The method returns null when nothing
	/// matches.
	/// </summary>
	public Transform GetStartTransform(out bool isTouchWarpBox)
	{
		isTouchWarpBox = false;
		Transform result = null;
		if (startEventId == -1)
		{
			if (playerStart != null)
			{
				result = playerStart.myTransform;
			}
		}
		else
		{
			foreach (StageObject stageObject in stageObjects)
			{
				StageEvent stageEvent = stageObject as StageEvent;
				if (stageEvent == null || stageEvent.EventID != startEventId)
				{
					continue;
				}
				result = stageEvent.myTransform;
				isTouchWarpBox = stageEvent is TouchWarpBox;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The method returns the transforms of ghost start markers in stageObjects order, or an empty
	/// array when there are none.
	/// </summary>
	public Transform[] GetTournamentGhostStartTransform()
	{
		Transform[] result = (from o in (from o in stageObjects
			select o as TournamentStageObject into so
			where !(so == null) && so.ObjectType == TournamentStageObject.Type.GhostStartPosition
			select so).Select((TournamentStageObject o) => o.transform)
			select o).ToArray();
		return result;
	}

	/// <summary>
	/// The method returns ghost trace markers in stageObjects order.
	/// </summary>
	public TournamentStageObject[] GetTournamentGhostTraceObjectList()
	{
		TournamentStageObject[] result = (from o in (from o in stageObjects
			select o as TournamentStageObject into o
			where !(o == null) && o.ObjectType == TournamentStageObject.Type.GhostTracePosition
			select o).Select((TournamentStageObject o) => o)
			select o).ToArray();
		return result;
	}

	/// <summary>
	/// The method returns ghost goal markers in stageObjects order.
	/// </summary>
	public TournamentStageObject[] GetTournamentGhostGoalObjectList()
	{
		TournamentStageObject[] result = (from o in (from o in stageObjects
			select o as TournamentStageObject into o
			where !(o == null) && o.ObjectType == TournamentStageObject.Type.GhostGoalPosition
			select o).Select((TournamentStageObject o) => o)
			select o).ToArray();
		return result;
	}

	/// <summary>
	/// An empty slot returns null. Passing isSync false applies the change locally without sending
	/// a packet. Otherwise it goes out as an event broadcast.
	/// </summary>
	public Player PrePuppetPlayer(int slotNo, int effectId, bool isSync = true)
	{
		Player player = Singleton<InGameManager>.I.players[slotNo];
		if (player == null)
		{
			return null;
		}
		player.PrePuppet(effectId);
		if (CoopManager.IsSynchronize && isSync)
		{
			Coop_Model_PlayerPrePuppet coop_Model_PlayerPrePuppet = new Coop_Model_PlayerPrePuppet();
			coop_Model_PlayerPrePuppet.playerId = slotNo;
			coop_Model_PlayerPrePuppet.eid = effectId;
			coop_Model_PlayerPrePuppet.dest_object_id = 1000;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coop_Model_PlayerPrePuppet, true, null);
		}
		return player;
	}

	public Player PuppetPlayer(int slotNo, int ringleaderObjectId, int effectId, bool isSync = true)
	{
		Player player = Singleton<InGameManager>.I.players[slotNo];
		if (player == null)
		{
			return null;
		}
		// With isSync, only a dead player who is not being revived can be puppeted. A reborn
		// player is refused either way.
		if (isSync && !player.IsDead())
		{
			return null;
		}
		if (isSync && player.GetActionRevivalSlotNo() != -1)
		{
			return null;
		}
		if (player.IsReborn())
		{
			return null;
		}
		player.SetupPuppet(ringleaderObjectId, effectId);
		if (CoopManager.IsSynchronize && isSync)
		{
			Coop_Model_PlayerPuppet coop_Model_PlayerPuppet = new Coop_Model_PlayerPuppet();
			coop_Model_PlayerPuppet.playerId = slotNo;
			coop_Model_PlayerPuppet.ringleaderObjectId = ringleaderObjectId;
			coop_Model_PlayerPuppet.eid = effectId;
			coop_Model_PlayerPuppet.dest_object_id = 1000;
			// The puppet change is sent as a state packet, while the pre-puppet uses an event
			// packet.
			Singleton<CoopManager>.I.SendInGameStatePacketBroadcast(coop_Model_PlayerPuppet, true, null);
		}
		return player;
	}

	public Player RevivePlayer(int slotNo, bool isSync = true, List<QuestGenerateModel.UserContinueToken> continueTokens = null, int reviverSlotNo = -1)
	{
		Player player = null;
		// A reviver slot outside the players array, including the default -1, falls back to the
		// local character cast to Player.
		player = ((reviverSlotNo < 0 || reviverSlotNo >= Singleton<InGameManager>.I.players.Length) ? (Singleton<CharacterManager>.I.myChara as Player) : Singleton<InGameManager>.I.players[reviverSlotNo]);
		return RevivePlayer(slotNo, ReviveType.Juel, 0f, -1, isSync, continueTokens, player, true);
	}
}
