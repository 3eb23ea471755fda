/*
 * Adds enemy behaviour to the Monster class: spawning bullets toward targets, healing by a
 * fraction of max HP, driving the field camera and skill camera animations, choosing appear
 * cameras, showing block-type barrier effects, building capsule attack collisions, HP gauges,
 * forced warps, target selection, action start and end handling, and a list of pluggable
 * behaviours. Several methods take an object[] and unpack it by fixed index, so callers must pass
 * values of exactly the listed types in that order. Shared state ties the methods together:
 * m_selfCamera is replaced or ended by the camera methods, blockTypeEffectList holds the live
 * barrier effects, and behaviours is mirrored by the bit mask behaviourFlags. m_isEnableExecAction
 * is set by action start and end and by the conditional setters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//===========================================================================
//! 敵
/*! 敵キャラクターに関する処理
 */
//===========================================================================
public partial class Monster : Character, ICatchable
{
	/// <summary>
	/// Spawns one bullet for attack hit entry attackId and returns its controller, or null when
	/// Shoot gives none. The spawn point is chosen in this order: the monster's position, or the
	/// target's weak point or position when isTargetPos is set, or two units ahead when there is no
	/// target. The height is then forced to the given value and the point is shifted by radius and
	/// angle.
	/// </summary>
	protected BulletController MonsterDropBullet(StageObject target, int attackId, float speed, int bulletType, float height, int dirType, float rotateY, int bulletId, bool isTargetPos = true, float radius = 0f, float angle = 0f, bool isPlayerDirectionAngle = false)
	{
		Vector3 pos = myTransform.position;

		if (isTargetPos == true)
		{
			if (target != null)
			{
				// The weak point is preferred, so bullets land on it when the target has one and
				// on its root position otherwise.
				Transform weakpoint = target.GetWeakPointTransform(null);
				Vector3 target_pos = (weakpoint != null)? weakpoint.position : target.myTransform.position;

				if (isPlayerDirectionAngle) {
					// In this mode pos holds the unit direction from the monster to the target,
					// not a position; the radius step below scales its x and z.
					var vector = target_pos - pos;
					pos = vector.normalized;
				} else {
					pos = target_pos;
				}
			}
			else
			{
				pos += (myTransform.rotation * Vector3.forward) * 2;
			}
		}
		pos.y = height;

		if (0 < radius) {
			if (isPlayerDirectionAngle) {
				pos.x = pos.x * radius;
				pos.z = pos.z * radius;
			} else {
				// The angle is in degrees measured from +x toward +z. For example, angle 90 and
				// radius 2 give cos 0 and sin 1, so x stays the same and z grows by 2.
				pos.x = pos.x + Mathf.Cos(Mathf.Deg2Rad * angle) * radius;
				pos.z = pos.z + Mathf.Sin(Mathf.Deg2Rad * angle) * radius;
			}
		}

		// The value stays -1 unless the monster is in the ACTION state, and that value is written
		// to the collision's skillId below.
		int skillID = -1;

		if (StateContext != null)
		{
			if (StateContext.CurrentState != null)
			{
				if (StateContext.CurrentState.GetID() == CharacterState.ID.ACTION)
				{
					CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
					skillID = stateAction.SkillId;
				}
			}
		}

		int damage = GetAttackValue(currentAttack.hitDatas[attackId]);

		// The base rotation points straight down. dirType then adds a yaw: 1 adds the monster's
		// own yaw, 2 adds its reverse, 3 adds the target's yaw and 4 adds the target's reverse.
		// Any other value adds nothing, and cases 3 and 4 add nothing without a target. For
		// example, dirType 2 with a yaw of 30 and rotateY 10 adds 220 degrees.
		Quaternion rotate = Util.LookRotation(Vector3.down);
		switch (dirType)
		{
			case 1:
			{
				rotate.eulerAngles += Vector3.up * myTransform.localEulerAngles.y;
			}
			break;
			case 2:
			{
				rotate.eulerAngles += Vector3.up * (myTransform.localEulerAngles.y + 180);
			}
			break;
			case 3:
			{
				if (target != null)
				{
					rotate.eulerAngles += Vector3.up * target.myTransform.localEulerAngles.y;
				}
			}
			break;
			case 4:
			{
				if (target != null)
				{
					rotate.eulerAngles += Vector3.up * (target.myTransform.localEulerAngles.y + 180);
				}
			}
			break;
		}
		rotate.eulerAngles += Vector3.up * rotateY;

		BulletController bc = Shoot(currentAttack.hitDatas[attackId], bulletType, speed, pos, rotate, damage, Hit, myTransform, false, 0f, DEFAULT_WARP_MOVE_RATE, false, false);

		if (bc == null)
		{
			return null;
		}

		// A negative bulletId leaves the controller's own id unchanged.
		if (bc.attackCollision != null)
			bc.attackCollision.skillId = skillID;

		if(0 <= bulletId)
		{
			bc.bulletId = bulletId;
		}

		// This hook runs only after a bullet was actually created, so overrides always receive a
		// non-null controller.
		OnMonsterDropBullet(bc, target);
		return bc;
	}
	protected virtual void OnMonsterDropBullet(BulletController bc, StageObject target)
	{
	}

	/// <summary>
	/// Expected args are int attackId, float speed, int bulletType, float height, int dirType,
	/// float rotateY and int bulletId. One bullet is aimed at each friend that passes
	/// IsTargettableCharacter, with no radius offset and no direction-angle mode.
	/// </summary>
	protected void MonsterDropBulletAllPlayer(object[] args)
	{
		int attackID = (int)args[0];
		float speed = (float)args[1];
		int bulletType = (int)args[2];
		float height = (float)args[3];
		int dirType = (int)args[4];
		float rotateY = (float)args[5];
		int bulletID = (int)args[6];
		List<Character> friends = Singleton<CharacterManager>.I.GetFriends(null);
		for(int i = 0; i < friends.Count; ++i)
		{
			Character target = friends[i];

			if(MonsterUtility.IsTargettableCharacter(target) == false)
			{
				continue;
			}

			MonsterDropBullet(target,
								attackID,
								speed,
								bulletType,
								height,
								dirType,
								rotateY,
								bulletID,
								true,
								0f,
								0f,
								false);
		}
	}

	protected void ClearHateMap()
	{
		HateMap.Clear();
	}

	/// <summary>
	/// Expected args are a float rate and a bool that says whether the heal number is shown.
	/// </summary>
	protected void HealMaxHpRate(object[] args)
	{
		float rate			= (float)args[0];
		bool  isShowCaption	= (bool)args[1];
		HealMaxHpRate(rate, isShowCaption);
	}

	public void HealMaxHpRate(float rate)
	{
		HealMaxHpRate(rate, true);
	}

	/// <summary> 割合で回復 </summary>
	/// <param name="rate"> 割合 				</param>
	/// <param name="isDrawFont"> 文字を描くか  	</param>
	public void HealMaxHpRate(float rate, bool isDrawFont)
	{
		// Only the original or standalone instance heals, so a synchronized copy does not apply
		// the heal a second time.
		if(!IsOriginal && !IsStandalone) {
			return ;
		}
		// The amount is rounded up. For example, MaxHp 1001 with rate 0.1 gives 100.1, which
		// becomes 101.
		HealData healData = new HealData(Mathf.CeilToInt(MaxHp * rate), isDrawFont, this, Refer.AttackTarget.Myself, false, false, true);
		Heal(healData);
	}

	/// <summary>
	///  強制的にターゲットとなるカメラ対象を設定します
	/// </summary>
	protected void SetForceLookTargetObject(StageObject targetObject, float leapTime)
	{
		// Passing a null target switches forced look-at off, and a non-null target switches it on,
		// in the same call.
		Singleton<InGameManager>.I.FieldCamera.IsForceLookTarget = targetObject != null;
		Singleton<InGameManager>.I.FieldCamera.ForceLookTargetObject = targetObject;
		Singleton<InGameManager>.I.FieldCamera.ForceRotateHLeapTime = leapTime;
	}

	protected void EnableForceLookTargetOjbect_this(float leapTime)
	{
		SetForceLookTargetObject(this, leapTime);
	}
	
	protected void DisableForceLookTargetObject()
	{
		SetForceLookTargetObject(null, FieldCamera.defaultRotateHLerpTime);
	}

	/// <summary>
	///  カメラズームを変更します
	/// </summary>
	protected void EnableForceCameraZoome(float zoome)
	{
		Singleton<InGameManager>.I.FieldCamera.IsForceCameraZoome = true;
		Singleton<InGameManager>.I.FieldCamera.ForceCameraZoome = zoome;
	}
	protected void DisableForceCameraZoome()
	{
		Singleton<InGameManager>.I.FieldCamera.IsForceCameraZoome = false;
	}

	/// <summary>
	/// 水平回転可能範囲を設定します
	/// </summary>
	protected void EnableForceCameraRotateHLimit(float limit)
	{
		Singleton<InGameManager>.I.FieldCamera.RotateHLimit = limit;
	}

	/// <summary>
	/// スキル演出カメラで演出抑制フラグを設定します
	/// </summary>
	protected void EnableForceCameraInvalidSkillProduction(bool flag)
	{
		Singleton<InGameManager>.I.FieldCamera.IsInvalidSkillProduction = flag;
	}

	/// <summary>
	/// 読み込みの同期処理でリソースを読み込みます
	/// </summary>
	protected UnityEngine.Object GetActionSkillPlayCameraResource()
	{
		UnityEngine.Object resource = null;

		// This returns null unless the current state is an action whose skill asks for a forced
		// camera motion. The load is synchronous.
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if(state != null && state.Skill.IsForceCameraMotion) {
			resource =  Singleton<ResourceManager>.I.Load(AssetModel.SkillCamera.GetAssetPath(state.Skill.cameraMotionName));
		}
		return resource;
	}
	public GameObject GetActionSkillPlayCamera()
	{
		GameObject camera =  null;

		UnityEngine.Object resource = this.GetActionSkillPlayCameraResource();
		if (resource != null)
		{
            camera = UnityEngine.Object.Instantiate(resource) as GameObject;
		}
		return camera;
	}
	/// <summary>
	///  アクションスキルのクイックイベントIDを取得します
	/// </summary>
	protected int GetActionSkillQuickTimeEventId()
	{
		int id = 0;

		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if (state != null)
		{
			// Returns 0 when the monster is not in an action state.
			id = state.Skill.qte.GetId();
		}

		return id;
	}

	/// <summary>
	/// スキルを発動します
	/// </summary>
	protected void ForcePlayEnemyAction(int no)
	{
		Skill(GetEnemySkillId(no));
	}

	/// <summary>
	///  カメラ変更
	/// </summary>
	protected void PlayCameraSelf()
	{
		// A new camera is attached only when a resource exists. The previous player is stopped,
		// restored and removed from the manager before a new one is added, and the new one plays
		// at priority 0.
		GameObject camera = this.GetActionSkillPlayCamera();
		if (camera == null)
		{
			return;
		}

		camera.transform.parent = myTransform;

		if (m_selfCamera != null)
		{
			m_selfCamera.Stop();
			m_selfCamera.ReturnBackCameraTransform();
			Singleton<CameraManager>.I.CameraAnimationListRemove(m_selfCamera);
		}

		m_selfCamera = Singleton<CameraManager>.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
		m_selfCamera.SetAnim(camera);
		m_selfCamera.Play();
		m_selfCamera.Priority = 0f;
	}

	/// <summary>
	/// カメラ変更を終了する
	/// </summary>
	protected void EndCameraSelf()
	{
		if (m_selfCamera != null)
		{
			// The component is disabled and the field is nulled, so a later call to PlayCameraSelf
			// or PlaySkillCameraManually starts from a clean state.
			m_selfCamera.Stop();
			m_selfCamera.ReturnBackCameraTransform();
			m_selfCamera.enabled = false;
			Singleton<CameraManager>.I.CameraAnimationListRemove(m_selfCamera);
			m_selfCamera = null;
		}
	}

	/// <summary>
	/// 手動でカメラ演出を再生
	/// </summary>
	protected void PlaySkillCameraManually(string cameraAnimationName)
	{
		// Unlike PlayCameraSelf, the camera name comes from the caller, but the monster must still
		// be in an action state. Any failure to load or instantiate returns before the current
		// camera is ended, so the old camera keeps playing.
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if(state == null) {
			return ;
		}
		
		UnityEngine.Object resource = Singleton<ResourceManager>.I.Load(AssetModel.SkillCamera.GetAssetPath(cameraAnimationName));
		if(resource == null) {
			return ;
		}
	
		GameObject camera = UnityEngine.Object.Instantiate(resource) as GameObject;
		if(camera == null) {
			// 生成に失敗した
			return ;
		}
		// 古いのは消す
		EndCameraSelf();
		
		camera.transform.parent = myTransform;
		
		m_selfCamera = Singleton<CameraManager>.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
		m_selfCamera.SetAnim(camera);
		m_selfCamera.Play();
		m_selfCamera.Priority = 0f;
	}
	/// <summary>
	/// The camera is handed to the stage-in state rather than played here. This only happens while
	/// the stage manager is in its stage-in state and the current action is this monster's boss
	/// camera skill.
	/// </summary>
	protected void ChangeBossAppearCamera(string cameraAnimationName)
	{
		// ステージイン後に実行されるアクションでは無い
		if(!Singleton<StageManager>.IsValid()) {
			return ;
		}
		if(Singleton<StageManager>.I.StateContext == null || Singleton<StageManager>.I.StateContext.CurrentState == null) {
			return ;
		}

		StageManagerStateStageIn stageInState = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStateStageIn;
		if(stageInState == null) {
			return ;
		}

		// ボス演出カメラスキルが指定されていない
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if(state == null || state.SkillId != GetBossCameraSkillId()) {
			return ;
		}
		
		UnityEngine.Object resource = Singleton<ResourceManager>.I.Load(AssetModel.SkillCamera.GetAssetPath(cameraAnimationName));
		if(resource == null) {
			return ;
		}

		GameObject camera = UnityEngine.Object.Instantiate(resource) as GameObject;
		if(camera == null) {
			// 生成に失敗した
			return ;
		}
		// 古いのは消す
		EndCameraSelf();

		camera.transform.parent = myTransform;

		// どうにかするのでボス演出へ通知
		stageInState.ChangeBossCamera(camera, this);
	}

	/// <summary>
	/// 反撃時に望ましくない状態か
	/// </summary>
	public bool HaveUndesirableStatusForCounter()
	{
		// なんとストップタイムに反撃げっちゅーの
		if (IsStatusActive(Refer.Status.TimeStop))
		{
			return true;
		}

		// 超いけんわぁ
		if (HaveBadStatus() == true)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 登場カメラ
	/// </summary>
	protected virtual string GetDefaultAppearCamera()
	{
		// An unmatched size type yields an empty string. GetAppearCameraResource uses that to load
		// no appear camera at all.
		switch (sizeType)
		{
		case SizeType.Small :
			return DEFAULT_APPEAR_CAMERA_SMALL;
		case SizeType.Middle:
			return DEFAULT_APPEAR_CAMERA_MIDDLE;
		case SizeType.Large :
			return DEFAULT_APPEAR_CAMERA_LARGE;
		}
		return string.Empty;
	}
	protected virtual string GetPersonalAppearCamera()
	{
		switch (sizeType)
		{
		case SizeType.Small:
			// The per-monster path pads MonsterType to four digits. For example, a Small monster
			// of type 12 gives "CameraAnime/mns_00000120_appear_cam".
			return "CameraAnime/mns_000" + MonsterType.ToString("0000") + "0_appear_cam";
		case SizeType.Middle:
			return "CameraAnime/mns_100" + MonsterType.ToString("0000") + "0_appear_cam";
		case SizeType.Large:
			return "CameraAnime/mns_200" + MonsterType.ToString("0000") + "0_appear_cam";
		}
		return string.Empty;
	}
	/// <summary>
	/// Resolution order: a boss camera named by the skill table, loaded through ResourceManager;
	/// then the per-monster camera; then the size default, both loaded through Resources.Load.
	/// Returns null when none of them load.
	/// </summary>
	public UnityEngine.Object GetAppearCameraResource()
	{
		// ボス演出カメラ指定優先
		string cameraMotionName = GetBossCameraName();
		if(!string.IsNullOrEmpty(cameraMotionName)) {
			return Singleton<ResourceManager>.I.Load(AssetModel.SkillCamera.GetAssetPath(cameraMotionName));		
		}
		
		UnityEngine.Object cameraResource = null;
		string defaultAppearCamera = GetDefaultAppearCamera();
		
		if (!string.IsNullOrEmpty(defaultAppearCamera))
		{
			string personalAppearCamera = GetPersonalAppearCamera();
			cameraResource = Resources.Load(personalAppearCamera);
			if (cameraResource == null)
			{
				cameraResource = Resources.Load(defaultAppearCamera);
			}
		}

		return cameraResource;
	}

	// ボス演出カメラで使用するスキルID
	public int GetBossCameraSkillId()
	{
		// A missing monsterData gives 0. GetBossCameraName treats 0 and below as no boss camera.
		int skillId = 0;
		if (this.monsterData != null)
		{
			skillId = this.monsterData.bossCameraSkillId;
		}

		return skillId;
	}
	
	// 名前を取得して返す
	public string GetBossCameraName()
	{
		int skillId = GetBossCameraSkillId();
		if(skillId <= 0) {
			return string.Empty;
		}

		ActionSkillTable.Data skillData = null;
		// A skill id that is missing from the table gives an empty name, not an error.
		if(!ActionSkillTable.Datas.TryGetValue(skillId, out skillData)) {
			// 存在していない
			return string.Empty;
		}

		return skillData.cameraMotionName;
	}

	//================================================================
	// 出現地点に移動
	//================================================================
	public CharacterStateMoveToPos MoveToSpawnPoint(bool use_path_find, bool forcedRun)
	{
		// Returns null when no stage enemy data or spawn point exists; otherwise it returns the
		// move state that MovePos starts.
		if (this.stageEnemyData == null)
		{
			return null;
		}

		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(this.stageEnemyData.spawnPointId);
		if (spawnPoint == null)
		{
			return null;
		}

		return MovePos(spawnPoint.transform.position, use_path_find, forcedRun);
	}

	/// <summary>
	/// BGMボリューム係数設定
	/// </summary>
	private void SetBGMVolumeRate(float rate)
	{
		if (!Singleton<SoundManager>.IsValid())
		{
			return;
		}

		Singleton<SoundManager>.I.SetBGMVolumeRate(rate);
	}

	/// <summary>
	/// 属性無効解除
	/// </summary>
	public void ResetDefenceElementInvalid()
	{
		var defenceData = GetDefence();
		defenceData.ElementInvalid.Reset();
	}

	/// <summary>
	/// 属性無効
	/// </summary>
	public void SetDefenceElementInvalid(int element)
	{
		var defenceData = GetDefence();
		defenceData.ElementInvalid.SetInvalid(element);
	}

	/// <summary>
	/// バリアのエフェクトIDを取得
	/// </summary>
	public virtual int GetSqrtBarrierEffectId()
	{
		return 14281; //原初のバリア：enemy Effect
	}
	public virtual string GetSqrtBarrierEffectTransform()
	{
		return "Barrier_Pos";
	}

	/// <summary>
	/// 属性に対応したバリアを貼る
	/// </summary>
	public override void SetupBlockTypeEffect()
	{
		// An effect id of 0 means this block type has no barrier. The earlier effects are stopped
		// first, so the list holds exactly one effect afterwards.
		int effectID = this.blockType.GetBarrierEffect();
		if (effectID != 0)
		{
			// Falls back to the monster's root transform when the named attach point is not found.
			Transform effectTransform = this.SearchTransform(this.GetSqrtBarrierEffectTransform(), false);
			if (effectTransform == null)
			{
				// とりあえす自分
				effectTransform = myTransform;
			}
			this.StopBlockTypeEffect();
			this.blockTypeEffectList.Add(PlayEffect(effectID, effectTransform, Vector3.zero));
		}
	}
	/// <summary>
	/// 属性に対応したバリアを消す
	/// </summary>
	public override void StopBlockTypeEffect()
	{
		for (int i = 0; i < this.blockTypeEffectList.Count; ++i)
		{
			StopEffect(this.blockTypeEffectList[i]);
		}
		this.blockTypeEffectList.Clear();
	}
	/// <summary>
	/// バリアのパーティクルを止める
	/// </summary>
	public void StopBlockTypeEffectParticles()
	{
		// Only the particles are paused or resumed. The effects stay in the list, so
		// StopBlockTypeEffect can still remove them.
		for (int i = this.blockTypeEffectList.Count - 1; i >= 0; --i)
		{
			this.blockTypeEffectList[i].StopParticles();
		}
	}
	/// <summary>
	/// バリアのパーティクルを再開する
	/// </summary>
	public void PlayBlockTypeEffectParticles()
	{
		for (int i = this.blockTypeEffectList.Count - 1; i >= 0; --i)
		{
			this.blockTypeEffectList[i].PlayParticles();
		}

	}

	/// <summary>
	/// エフェクトの可視化/不可視化
	/// アクションカメラが映り込んでる時にエフェクトを非表示にする為に作成
	/// </summary>
	protected virtual void SetStatusEffectVisible(bool visible)
	{
		// Null status entries are skipped. Hiding destroys the owner's effects and showing plays
		// them again.
		foreach (CharacterStatus status in GetStatusList())
		{
			if (status != null)
			{
				if (visible)
				{
					status.PlayEffectByOwner();
				}
				else
				{
					status.DestroyEffectByOwner();
				}
			}
		}
	}

	/// <summary>
	///  カプセル形状の通常攻撃コリジョンを作成します
	/// </summary>
	protected void CreateCapsuleCollisionData(object[] args)
	{
		// Expected args are string bone name, Vector3 position, string transform name, float
		// angle, float radius and float height. The skill settings are copied onto the collision
		// only while the monster is in an action state.
		var boneName = (string)args[0];
		var pos = (Vector3)args[1];
		var transformName = (string)args[2];
		var angle = (float)args[3];
		var radius = (float)args[4];
		var height = (float)args[5];

		AttackCollision collision = AttackCollision.CreateAttackCapsuleCollision(this, currentAttack, boneName, pos, radius, height, transformName, angle);
		ActionSkillTable.Data skill = null;
		
		if (this.StateContext != null)
		{
			if (this.StateContext.CurrentState != null)
			{
				CharacterStateAction stateAction = this.StateContext.CurrentState as CharacterStateAction;
				if (stateAction != null)
				{
					skill = stateAction.Skill;
				}
			}
		}

		if (collision != null)
		{
			// A collision created while the monster is rolling deals no damage and grants no SP to
			// whoever it hits.
			if (this.IsRolling())
			{
				// この攻撃を無敵中に受けたらSp回復は無い
				collision.isForcedCutSpAdd = true;
				// ダメージ無し
				collision.attack.IsIgnoreDamage = true;
			}

			if (skill != null)
			{
				collision.attack.IsSurehit = skill.isCertainlyHit;
				collision.attack.IsHitRolling = skill.isHitRolling;
				collision.skillId = skill.skillId;
			}
			if (!Mathf.Approximately(DeltaTime3DScale, 1f))
			{
				// The lifetime is stretched by the inverse of the time scale so the collision
				// covers the same animation span. For example, a scale of 0.5 turns a lifetime of
				// 2 into 4.
				collision.lifeTime = collision.lifeTime * 1f / DeltaTime3DScale;
			}
		}
	}

	/// <summary>
	/// HPゲージセットアップ
	/// </summary>
	public override void SetupHpBar()
	{
		// Monsters with a dedicated gauge get the custom UI picked by bossHpGaugeType. The others
		// use the base HP bar with their level shown on it.
		if (stageEnemyData.param.HasHpGauge)
		{
			CreateHpGauge((Refer.MonsterHpGaugeType)stageEnemyData.param.bossHpGaugeType.value);
		}
		else
		{
			base.SetupHpBar();
			if (hpBar != null)
			{
				EnemyExtension.EnemyParam enemyParam = EnemyExtension.GetParam(stageEnemyData);
				hpBar.SetupLevel(true, enemyParam.level);
			}
		}
	}

	/// <summary>
	/// 独自ゲージの作成
	/// </summary>
	/// <param name="hpGaugeType">ゲージタイプ</param>
	/// <param name="isAnyGaugeCreate">任意のゲージを複数作るか</param>
	protected void CreateHpGauge(Refer.MonsterHpGaugeType hpGaugeType, bool isAnyGaugeCreate = false)
	{
		if (Singleton<InGameManager>.IsValid())
		{
			// Unless several gauges are requested, any existing gauge is destroyed first, so only
			// one custom gauge is shown at a time.
			if (!isAnyGaugeCreate)
			{
				Singleton<InGameManager>.I.DestroyHpGauge();
			}

			// The gauge prefab is chosen by the enum member's name, so each gauge type needs a
			// matching name in InGameManager.CreateHpGauge.
			string name = Enum.GetName(typeof(Refer.MonsterHpGaugeType), hpGaugeType);
			m_hpGaugeUI = Singleton<InGameManager>.I.CreateHpGauge(name);
			if (m_hpGaugeUI != null)
			{
				m_hpGaugeUI.Setup(this);
			}
		}
	}
	/// <summary>
	///  強制ワープ開始
	///  args: 移動時間, ターゲットからのオフセット, 遷移距離, ワープ移動レート(任意)
	/// </summary>
	protected void WarpStart(object[] args)
	{
		if (IsDead()) { return; }

		// Expected args are move time, offset, trigger range and an optional fourth rate;
		// DEFAULT_WARP_MOVE_RATE is used when only three values are given.
		float moveTime		= (float)args[0];
		float warpOffset	= (float)args[1];
		float triggerRange	= (float)args[2];
		float rate			= (args.Length < 3 + 1) ? DEFAULT_WARP_MOVE_RATE : (float)args[3];
		LongWarpStartTime = Time.time;
		LongWarpJumpTime = moveTime;

		// The destination is warpOffset units behind the target, along its facing. Without a
		// target, the destination is the monster's own position, so the distance is zero.
		Vector3 targetPos = (TargetObject == null) ? 
		myTransform.position : 
		TargetObject.myTransform.position - TargetObject.myTransform.forward * warpOffset;

		Vector3 vec      = (targetPos - myTransform.position);
		m_WarpAction               = new WarpAction(this);
		m_WarpAction.m_TargetPos   = targetPos;
		m_WarpAction.m_PlayRange   = triggerRange;
		m_WarpAction.m_MoveTime    = moveTime;
		// Speed is the distance times the rate. For example, a distance of 10 with a rate of 0.5
		// gives 5.
		m_WarpAction.m_MoveSpeed   = vec.magnitude * rate;
		m_WarpAction.m_rate        = rate;
		m_WarpAction.m_MoveDirection = vec.normalized;
		// The vertical part is cleared after normalizing, so the direction is horizontal. Its
		// length drops below 1 when the target's height differs.
		m_WarpAction.m_MoveDirection.y = 0.0f;
		
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if(state != null) {
			m_WarpAction.m_State = state;
		}
		
		if (TargetObject != null)
		{
			m_WarpAction.m_DefaultTargetPos = TargetObject.myTransform.position;
		}
		
		m_WarpAction.StartAction();
	}



	/// <summary>
	/// ワープの位置をCoopコネクション先に同期させる
	/// </summary>
	protected void SyncWarpPosition()
	{
		// Only the room owner broadcasts, and only while co-op sync is on. The packet carries the
		// monster's position and its yaw.
		if (CoopManager.IsSynchronize == true
			&& Singleton<CoopManager>.I.IsRoomOwner() == true)
		{
			Coop_Model_Position model_position = new Coop_Model_Position();
			model_position.position = this.myTransform.position;
			model_position.direction = this.myTransform.rotation.eulerAngles.y;
			model_position.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			// 既存のPositionコマンドを使用する
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model_position, true, null);
		}
	}

	//攻撃対象をなるべく自分にするための条件
	protected bool IsShootableCharacter(Character chara)
	{
		// The checks run in order and the first failure rejects the character: null, self, same
		// team, inactive, dead, predation, stealth, and for players, appearing or returning.
		if (chara == null)
		{
			return false;
		}
		//自身
		if (this.gameObject == chara.gameObject)
		{
			return false;
		}
		//敵同士
		if (this.TeamID == chara.TeamID)
		{
			return false;
		}
		//画面外
		if (chara.gameObject.activeInHierarchy == false)
		{
			return false;
		}
		//死亡
		if (chara.IsDead())
		{
			return false;
		}
		//捕食中
		if (chara.IsPredation())
		{
			return false;
		}
		//ステルス中
		if (chara.GetStatus(Refer.Status.Stealth) != null)
		{
			return false;
		}
		Player player = chara as Player;
		if (player != null)
		{
			//登場中
			if (player.IsAppearing)
			{
				return false;
			}
			//ロケットジャンプ中
			if (player.IsReturning)
			{
				return false;
			}
		}
		return true;
	}

	//攻撃対象になるキャラクターを取得
	protected List<Character> GetShootableTargets()
	{
		List<Character> list = new List<Character>();
		foreach (Character chara in Singleton<CharacterManager>.I.GetValidCharas())
		{
			if (IsShootableCharacter(chara))
			{
				list.Add(chara);
			}
		}
		return list;
	}
	//ターゲットの優先度を設定
	protected void SetTargetPriority(float priority = 3.0f)
	{
		Character chara = TargetObject as Character;
		if (chara != null)
		{
			chara.TargetPriority = priority;
		}
	}
	//ターゲットキャラクター変更
	protected void SelectTargetCharacter()
	{
		// Starts from the current target. With one candidate, that candidate is taken. With
		// several, the first high-hate candidate wins immediately; otherwise the lowest
		// TargetPriority wins and ties keep the earlier choice. For example, with priorities 3, 1
		// and 2 and no hate, the candidate with priority 1 is picked.
		Character target = TargetObject as Character;
		List<Character> charas = GetShootableTargets();
		if (charas.Count == 0)
		{
			//誰もいないのでやめる
			return;
		}
		if (charas.Count == 1)
		{
			target = charas[0];
		}
		else
		{
			for (int i = 0; i < charas.Count; i++)
			{
				// When there is no current target, the first candidate is used as the starting
				// point for the comparisons.
				if (target == null)
				{
					target = charas[i];
				}
				//ヘイトリストにいる
				if (charas[i].IsHighHateTarget(this))
				{
					target = charas[i];
					break;
				}
				//優先度同じならそのまま
				//優先度変更するなら下記に処理を追加
				if (target.TargetPriority > charas[i].TargetPriority)
				{
					target = charas[i];
				}
			}
		}
		// SetTargetObject is called only when the choice actually changed.
		if (target != TargetObject)
		{
			SetTargetObject(target);
		}
	}
	//ターゲット変更
	protected void ChangeTargetCharacter(float priority = 3.0f)
	{
		// The priority is set on the current target before reselection, so the current target
		// competes with that value.
		SetTargetPriority(priority);
		SelectTargetCharacter();
	}

	// =================================================

	public override int AddHp(int num, bool forceHeal = false, bool isHotSpringsHeal = false)
	{
		if (behaviourAvoidInstantDeath != null)
		{
			// The avoid-instant-death behaviour may change the HP delta before it is applied.
			num = behaviourAvoidInstantDeath.AvoidInstantDeath(num);
		}

		return base.AddHp(num, forceHeal, isHotSpringsHeal);
	}

	public void SetRandomSeedParameter(int seed)
	{
		SetParameterInt(ParameterKey_RandomSeed, seed);
	}

	// =================================================

	public override bool IsEnableExecAction { get {return m_isEnableExecAction; }}
	public Dictionary<int, float> SkillEndTimes { get { return m_skillEndTimes; } }

	// execActionでattachされるオブジェクト名リスト
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	// アクションが開始
	public override void OnActionStart(ActionSkillTable.Data skill)
	{
		base.OnActionStart(skill);
		m_isEnableExecAction = true;
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		OnActionEndRelease(skill);
		StopForceMoveWithPlayer();
		AllStopForceMovePlayerParam();

		if (poisonArea != null)
		{
			EraseAngleArea(poisonArea, 0f);
			poisonArea = null;
		}

		if (skill != null)
		{
			// The end time of each skill id is overwritten every time that skill ends, so
			// SkillEndTimes holds the most recent end per skill.
			m_skillEndTimes[skill.skillId] = Time.time;
		}
		m_isEnableExecAction = true;
	}
	//===============================================
	// 登場アクション
	//===============================================
	private void AppearAction()
	{
		// Runs only while the stage is in its stage-in state and the monster has an appear skill.
		// The AI stops thinking during the appear action and resumes when the action completes.
		if (!Singleton<StageManager>.IsValid())
		{
			return;
		}
		//ステージイン中でない場合
		if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.StageIn)
		{
			return;
		}
		//登場アクションが存在しない
		int appear = GetEnemySkillId_Appear();
		if (appear <= 0)
		{
			return;
		}

		EnemyAIController ai = controller as EnemyAIController;
		if (ai != null)
		{
			ai.isStopThinking = true;
			ai.SetDefault();
		}
		CharacterStateAction action = Skill(appear);
		action.ApplyFirstMotion();
		action.onCompleteAction += delegate
		{
			if (ai != null)
			{
				ai.isStopThinking = false;
			}
		};
	}

	/// <summary>
	/// スキル中に動く次アクションを指定時間後に強制再生する
	/// 演出とかに使う想定で機能は最低限しか持たないので注意
	/// </summary>
	/// <param name="time">再生までの時間</param>
	public void ForcePlayNextAction(float time)
	{
		if (StateContext == null)
		{
			return;
		}

		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;

		if (state == null)
		{
			return;
		}	

		state.ForcePlayNextAction(time);
	}

	/// <summary>
	/// このキャラクターのスキル内にある指定ポイントをスキップします
	/// </summary>
	/// <param name="pointId">指定ポイント</param>
	public void SkipSpecificPoint(int pointId)
	{
		if (StateContext == null)
		{
			return;
		}

		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;

		if (state == null)
		{
			return;
		}	

		// The point name is fixed, so only points registered under that name can be skipped this
		// way.
		state.SkipSpecificPoint("スキップポイント", pointId);
	}

	public void SkipSpecificPointOrdering(int pointId)
	{
	}

	protected void SetEnableExecAction(bool flag)
	{
		m_isEnableExecAction = flag;
	}

	protected void SetEnableExecActionByOwnerHp(object[] args)
	{
		// Expected args are a float threshold, a ValueType name, a FloatComparer name and the bool
		// to set. Enum.Parse throws when a name does not match a member. Nothing changes when the
		// HP check fails.
		float varA = (float)args[0];
		AISystem.ValueType valueType = (AISystem.ValueType)Enum.Parse(typeof(AISystem.ValueType), (string)args[1]);
		AISystem.FloatComparer comparer = (AISystem.FloatComparer)Enum.Parse(typeof(AISystem.FloatComparer), (string)args[2]);
		bool enable = (bool)args[3];
		bool isActin = CheckHpCondition(varA, valueType, comparer);
		if (!isActin) return;

		SetEnableExecAction(enable);
	}

	protected void SetNodeActiveByOwnerHp(object[] args)
	{
		// Uses the same layout as SetEnableExecActionByOwnerHp, except that a node path comes
		// before the bool.
		float varA = (float)args[0];
		AISystem.ValueType valueType = (AISystem.ValueType)Enum.Parse(typeof(AISystem.ValueType), (string)args[1]);
		AISystem.FloatComparer comparer = (AISystem.FloatComparer)Enum.Parse(typeof(AISystem.FloatComparer), (string)args[2]);
		string nodePath = (string)args[3];
		bool enable = (bool)args[4];
		bool isActin = CheckHpCondition(varA, valueType, comparer);
		if (!isActin) return;

		SetNodeActive(nodePath, enable);
	}

	protected void SetEnableExecActionByParameterInt(object[] args)
	{
		string key = (string)args[0];
		int cond = (int)args[1];
		bool enable = (bool)args[2];

		// The flag changes only when the named integer parameter equals cond exactly; otherwise it
		// is left as it is.
		if (GetParameter<int>(key) == cond)
		{
			SetEnableExecAction(enable);
		}
	}

	//===============================================
	// アクション終了時に呼ばれる関数
	public override void OnFinishAction(int skillId)
	{
		// Finishing the death skill clears the state instead of running the base handling. The
		// OnFinishAction message is sent in both cases.
		if (skillId == GetEnemySkillId_Death())
		{
			StateContext.SetState(null, true);
		}
		else
		{
			base.OnFinishAction(skillId);
		}
		OnMessageTrriger("OnFinishAction");
	}

	//===============================================
	// アクション終了(ムリヤリ状態をリセット)
	public void EndAction()
	{
		if (StateContext == null)
		{
			return;
		}

		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;

		if (state != null)
		{
			// Moving the index past the last action means the skip ends the sequence, and then the
			// state is reset to idle.
			state.nowPlayingActionId = state.actions.Count;
			state.SkipCurrentAction(0);
			ActingAction = ActingActionMode.None;
			StateContext.SetState(new CharacterStateIdle(this), true);
		}
	}

	protected void ChangeBlockType(int type)
	{
		Singleton<InGameManager>.I.ChangeBlockType((Refer.BlockType)type);
		// Each call subscribes the handler again to eei.
		eei += Singleton<InGameManager>.I.OnDeadChangeBlockTypeEnemy;
	}

	//. 攻撃以外の判定をエリア化
	protected void CreateHoldArea(object[] args)
	{
		// An area that is already active is left alone. The eeh handler vanishes the area only if
		// it is still active.
		if (m_holdArea.IsActive()) { return; }
		eeh += delegate
		{
			if (m_holdArea.IsActive())
			{
				m_holdArea.Vanish();
			}
		};

		Vector3 pos = (Vector3)args[0];
		float size = (float)args[1];
		float time = (float)args[2];
		int align_type = (int)args[3];
		int align_target = (int)args[4];
		// The offset is in the monster's local space, so it turns with the monster's facing.
		Vector3 relative_pos = transform.position + transform.rotation * pos;
		m_holdArea.Create(relative_pos,size,time,align_type, align_target);
		m_holdArea.OnVanish += new Action(HoldAreaOnVanish);
	}
	protected virtual void HoldAreaOnVanish()
	{
	}

	protected void SetupHoldAreaAllPopEnemyDestroyed()
	{
		// Each popped Monster decrements the counter through its eeh, and the area vanishes when
		// the counter reaches 0. When no monster is found, nothing here vanishes the area.
		Action action = delegate
		{
			restHoldEnemyNum--;
			if (restHoldEnemyNum == 0)
			{
				m_holdArea.Vanish();
			}
		};

		var popParams = this.GetPopEnemyParamAll();
		foreach (PopEnemyParam param in popParams)
		{
			var chars = param.GetPopEnemy();
			for (int i = 0; i < Util.Size(chars); i++)
			{
				Monster m = chars[i] as Monster;
				if (m == null) { continue; }
				m.eeh += action;
				++restHoldEnemyNum;
			}
		}
	}

	protected virtual void StopAllCharacter(float time)
	{
		StopCharacterTimer timer = new StopCharacterTimer(this);
		StartActionTimer(timer, time);
	}

	protected void StopAllCharacter(object[] args)
	{
		float time = (float)args[0];
		bool myCharacter = (bool)args[1];
		bool music = (bool)args[2];
		StopCharacterTimer timer = new StopCharacterTimer(this, myCharacter, music);
		StartActionTimer(timer, time);
	}

	protected void UpdateBehaviour()
	{
		// The size is read once, so behaviours added during an update are not updated until the
		// next pass.
		for (int i = 0, size = behaviours.Count; i < size; ++i)
		{
			behaviours[i].Update();
		}
	}

	protected void DeadBehaviour()
	{
		for (int i = 0, size = behaviours.Count; i < size; ++i)
		{
			behaviours[i].OnDead();
		}
	}

	protected void DestroyBehaviour()
	{
		for (int i = 0, size = behaviours.Count; i < size; ++i)
		{
			behaviours[i].OnDestroy();
		}
		behaviours.Clear();
		// The cached behaviour references are cleared along with the list and flags, so no
		// reference outlives its destroyed behaviour.
		behaviourFlags = 0;
		behaviourQTE = null;
		behaviourAtkSpeed = null;
		behaviourMoveSpeed = null;
		behaviourStageChange = null;
		behaviourAvoidInstantDeath = null;
		behaviourChangeMode = null;
	}

	protected MonsterBehaviour CreateBehaviour(MonsterBehaviour.BehaviourType type)
	{
		MonsterBehaviour behaviour = MonsterBehaviourFactory.Create(type, this);
		behaviour.Setup();
		behaviours.Add(behaviour);
		// The type value is masked to 5 bits. For example, type 33 sets bit 1. The shift in
		// HasBehaviour gives the same bit, because C# masks int shift counts the same way.
		behaviourFlags |= (1 << ((int)type & 31));
		return behaviour;
	}

	protected void RemoveBehaviour(MonsterBehaviour.BehaviourType type)
	{
		MonsterBehaviour behaviour = GetBehaviour(type);
		if (behaviour != null)
		{
			behaviour.OnDestroy();
			// Only the first behaviour of the type is removed, yet its bit is cleared even if
			// another of that type is still in the list.
			behaviours.Remove(behaviour);
			behaviourFlags &= ~(1 << ((int)type & 31));
		}
	}

	public MonsterBehaviour GetBehaviour(MonsterBehaviour.BehaviourType type)
	{
		return behaviours.Find(b => 
		{
			return b.GetBehaviourType() == type;
		});
	}

	public virtual void SetupBehaviour()
	{
		behaviours.Clear();

		// Always starts with an Angry behaviour, which is cached in behaviourAngry, and a
		// RotateSpeed behaviour.
		behaviourAngry = CreateBehaviour(MonsterBehaviour.BehaviourType.Angry) as MonsterBehaviourAngry;
		CreateBehaviour(MonsterBehaviour.BehaviourType.RotateSpeed);
	}

	public bool HasBehaviour(MonsterBehaviour.BehaviourType type)
	{
		return ((behaviourFlags & (1 << (int)type)) != 0);
	}

	public override bool IsMainBody
	{
		get
		{
			// A monster with a Partial behaviour is never treated as the main body.
			if (HasBehaviour(MonsterBehaviour.BehaviourType.Partial))
			{
				return false;
			}

			return base.IsMainBody;
		}
	}
}
