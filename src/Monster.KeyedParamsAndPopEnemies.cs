/*
 * Manages the helper components and shared state that a Monster uses. These are damage-condition,
 * defence-condition, forced-move and pop-enemy components, which are added to the monster's own
 * GameObject. Each kind is kept in its own list and looked up by an int key with List.Find. The
 * Setup methods return the existing component for a key and create and register one only when the
 * lookup fails, so each key maps to at most one component. The many "Ordering" methods unpack an
 * object[] argument array by position and forward it to a typed method, and a wrong boxed type
 * makes the cast throw. A string-keyed parameter dictionary reports each change through eej, and
 * for synchronized boss fights the change is also sent over the CoopManager. Static helpers choose
 * extra assets to preload from the monster's script number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 敵基底クラス.
/// </summary>
public partial class Monster : Character, ICatchable
{
	/// <summary>
	/// 対象キャラクターのモーションを変えるオーダリング.
	/// </summary>
	/// <param name="args">[捕縛パラメータ番号][モーション名].</param>
	protected void ChangeCaughtCharaMotion(object[] args)
	{
		// The arguments must hold a catch parameter index and a motion name. A null or shorter
		// array, a negative index or an empty name ends the call without any effect.
		if (args == null || args.Length < 2)
		{
			return;
		}

		int param = (int) args[0];
		string motionName = (string) args[1];

		if (param < 0 || string.IsNullOrEmpty(motionName))
		{
			return;
		}

		CatchParam catchParam = GetCatchParam(param);
		if (catchParam == null)
		{
			return;
		}

		List<Character> caughtCharaList = catchParam.Characters;

		if (caughtCharaList == null || caughtCharaList.Count < 1)
		{
			return;
		}

		// The clip path is built from this monster's ModelId, not from the caught character's
		// model, so every caught character plays a clip taken from the monster's own motion
		// assets.
		var motionPath = AssetModel.Monster.GetMotionAssetPath(ModelId, motionName);
		AnimationClip clip = Singleton<ResourceManager>.I.Load(motionPath) as AnimationClip;
		if (clip == null)
		{
			return;
		}

		for (int i = 0; i < caughtCharaList.Count; ++i)
		{
			if (caughtCharaList[i] == null)
			{
				continue;
			}

			Animation animation = caughtCharaList[i].GetAnimation();
			if (animation == null)
			{
				continue;
			}

			// The clip is added only when the character's Animation has nothing under motionName,
			// so calling this repeatedly does not register the clip again.
			if (animation.GetClip(motionName) == null)
			{
				animation.AddClip(clip, clip.name);
			}

			// AlwaysAnimate keeps the motion running even when the character is offscreen. Turning
			// off playAutomatically stops the added clip from starting by itself before the
			// cross-fade.
			animation.cullingType = AnimationCullingType.AlwaysAnimate;
			animation.playAutomatically = false;

			// The y component is zeroed so that the character turns only about the vertical axis
			// to face the monster's weak point. It does not tilt up or down.
			Vector3 dir = GetWeakPointTransform().position - caughtCharaList[i].myTransform.position;
			dir.y = 0.0f;
			caughtCharaList[i].TargetRotate = Util.LookRotation(dir);

			Motion.CrossFade(animation, motionName);
		}
	}

	#region DamageData
	/// <summary>
	/// ダメージ条件データ取得.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected DamageDataParam GetDamageDataParam(int key)
	{
		// This is a linear search that returns null when no registered param has the key. Keys
		// stay unique because SetupDamageDataParam adds a component only after this lookup fails.
		return this.damageDataParams.Find(p => p.Key == key);
	}

	/// <summary>
	/// ダメージ条件データ削除.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected void RemoveDamageDataParam(int key)
	{
		DamageDataParam param = this.GetDamageDataParam(key);
		if (param != null)
		{
			// The param is removed from the list before Destroy, so later lookups stop finding it
			// at once even though Unity destroys the component only at the end of the frame.
			damageDataParams.Remove(param);
			GameObject.Destroy(param);
		}
	}
	/// <summary>
	/// ダメージ条件データ削除.
	/// </summary>
	protected void RemoveAllDamageDataParam()
	{
		// Every component is destroyed first and the list is cleared once afterwards. Removing
		// entries inside the loop would shift the indices and skip some of them.
		for (int i = 0; i < this.damageDataParams.Count; ++i)
		{
			DamageDataParam param = this.damageDataParams[i];
			GameObject.Destroy(param);
		}

		this.damageDataParams.Clear();
	}

	/// <summary>
	/// ダメージ条件データセットアップ.
	/// </summary>
	/// <param name="key">登録キー.</param>
	public DamageDataParam SetupDamageDataParam(int key)
	{
		// This is get-or-create: Key and Setup(this) run only when the component is first created,
		// and later calls with the same key return the same instance unchanged.
		DamageDataParam param = this.GetDamageDataParam(key);
		if (param == null)
		{
			param = base.gameObject.AddComponent<DamageDataParam>();
			param.Key = key;
			param.Setup(this);
			damageDataParams.Add(param);
		}

		return param;
	}

	/// <summary>
	/// ダメージ条件データ特殊アクションタイプ設定.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected DamageDataParam SetDamageDataParamSpecialActionType(int key, Refer.SpecialActionType type)
	{
		// The condition goes through Setup, so setting a type on an unknown key registers a new
		// condition for that key.
		DamageDataParam param = this.SetupDamageDataParam(key);
		param.SetSpecialActionType(type);

		return param;
	}

	/// <summary>
	/// ダメージ条件データ特殊アクションタイプ オーダリング.
	/// </summary>
	/// <param name="args">引数.</param>
	protected void SetDamageDataParamSpecialActionTypeOrdering(object[] args)
	{
		// args[1] is unboxed as an int and then cast to the enum, so the caller must pass the
		// numeric value of the enum.
		int key = (int) args[0];
		Refer.SpecialActionType type = (Refer.SpecialActionType) (int) args[1];

		this.SetDamageDataParamSpecialActionType(key, type);
	}

	/// <summary>
	/// ダメージ条件データ武器タイプ設定.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected DamageDataParam SetDamageDataParamWeaponType(int key, Refer.WeaponType type)
	{
		DamageDataParam param = this.SetupDamageDataParam(key);
		param.SetWeaponType(type);

		return param;
	}

	/// <summary>
	/// ダメージ条件データ武器タイプ オーダリング.
	/// </summary>
	/// <param name="args">引数.</param>
	protected void SetDamageDataParamWeaponTypeOrdering(object[] args)
	{
		int key = (int) args[0];
		Refer.WeaponType type = (Refer.WeaponType) (int) args[1];

		this.SetDamageDataParamWeaponType(key, type);
	}

	/// <summary>
	/// ダメージ条件データアクションスキルチェック設定.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="enable">有効判定.</param>
	protected DamageDataParam SetDamageDataParamActionSkill(int key, bool enable)
	{
		DamageDataParam param = this.SetupDamageDataParam(key);
		param.SetCheckActionSkill(enable);

		return param;
	}

	/// <summary>
	/// ダメージ条件データアクションスキルチェック オーダリング.
	/// </summary>
	/// <param name="args">引数.</param>
	protected void SetDamageDataParamActionSkillOrdering(object[] args)
	{
		int key = (int) args[0];
		bool enable = (bool) args[1];

		this.SetDamageDataParamActionSkill(key, enable);
	}

	/// <summary>
	/// ダメージデータ検証.
	/// </summary>
	/// <param name="damageData">ダメージデータ.</param>
	public void DamageDataParamCheckDamageData(DamageData damageData)
	{
		// Every registered condition is tested in list order, and each one that matches calls the
		// callback, so one hit can trigger several of them. A callback can change damageData, as
		// InvalidSkillDamage does, and the conditions tested after it see that same changed
		// object.
		for (int i = 0; i < damageDataParams.Count; ++i)
		{
			DamageDataParam param = damageDataParams[i];
			if (param.CheckDamageData(damageData))
			{
				DamageDataParamCallBack(param, damageData);
			}
		}
	}
	/// <summary>
	/// ダメージ条件データのコールバックメソッド
	/// </summary>
	/// <param name="param">パラメータ.</param>
	/// <param name="damageData">ダメージデータ.</param>
	public virtual void DamageDataParamCallBack(DamageDataParam param, DamageData damageData)
	{
		// デフォルトは特殊機能・脂肪・カウンター
		if (param.Key == 1000)
		{
			// Keys 1000 and 1003 are tested separately, and each one needs its own Message as
			// well. After that, any matching param, whatever its key, posts its Message through
			// OnMessageTrriger.
			this.FatCounter(param, damageData);
		}
		if (param.Key == 1003)
		{
			this.InvalidSkillDamage(param, damageData);
		}

		OnMessageTrriger(param.Message);
	}

	/// <summary>
	/// This counter sends a status-only hit back at the attacker. It runs only when every guard
	/// below passes: Fat block type, key 1000 with the message "FatCounter", a Fat special action
	/// skill, a known attack id, and a suitable attacker.
	/// </summary>
	protected virtual void FatCounter(DamageDataParam param, DamageData damageData)
	{
		// ブロックタイプの脂肪以外はする必要ない.
		if (this.GetBlockType() != Refer.BlockType.Fat)
		{
			return;
		}

		// 意図しないダメージデータはする必要ない.
		if (param.Key != 1000)
		{
			return;
		}
		if (param.Message != "FatCounter")
		{
			return;
		}

		// 特殊アクションスキルがない場合は、処理しない.
		ActionSkillTable.Data monsterSpecialActionSkillTable = GetMonsterSpecialActionSkillId(Refer.MonsterSpecialActionType.Fat);
		if (monsterSpecialActionSkillTable == null)
		{
			return;
		}

		// 攻撃テーブルに脂肪用の攻撃キーがなかったら処理しない.
		int attackId = monsterSpecialActionSkillTable.attackIds[0];
		if (!AttackTable.Datas.ContainsKey(attackId))
		{
			return;
		}
		AttackTable.Data attackData = AttackTable.Datas[attackId];

		// 攻撃キャラクターを取得する.
		Character character = damageData.Attacker as Character;
		if (character == null)
		{
			return;
		}
		// An attacker that is neither IsOriginal nor IsStandalone is skipped, so the counter is
		// created only on instances where one of those flags is set.
		if (!character.IsOriginal && !character.IsStandalone)
		{
			return;
		}

		// キャラクター武器変更中はカウンターをしない.
		if (character.IsChangingChanger())
		{
			return;
		}

		// 攻撃テーブル情報の攻撃判定を作成する.
		GameObject go = character.gameObject;
		// The collision is built on the attacker's GameObject with this monster as its owner. Its
		// flags are changed before BeHurt so that they already apply when the hit is handled.
		AttackCollision at = AttackCollision.CreateAttackBoxCollision(this, go, attackData);

		// 攻撃判定にダメージをしないように設定する.
		at.attack.IsStatusOnly = true;
		at.attack.IsBreakNoDamage = true;

		// Effect 9650 is played on the attacker's transform with no offset, just before the hit is
		// applied.
		PlayEffect(9650, character.myTransform, Vector3.zero);
		character.BeHurt(go, at);
	}

	/// <summary>
	/// ダメージ評価を取得.
	/// </summary>
	/// <param name="weaponAttribute">武器属性.</param>
	public override DamageData.Efficacy GetDamageEfficary(Refer.WeaponAttribute weaponAttribute)
	{
		if (monsterData == null)
		{
			return (base.GetDamageEfficary(weaponAttribute));
		}

		// The guard value sets the efficacy: up to -50 gives Excellent, -49 to -10 gives Great, -9
		// to 20 gives Normal, and above 20 gives Bad. For example, -30 gives Great, 20 gives
		// Normal and 21 gives Bad. Without monsterData the base class decides.
		int guardValue = GetGuardValue(weaponAttribute);

		if (guardValue <= -50)
		{
			return DamageData.Efficacy.Excellent;
		}
		else if (guardValue <= -10)
		{
			return DamageData.Efficacy.Great;
		}
		else if (guardValue <= 20)
		{
			return DamageData.Efficacy.Normal;
		}
		else
		{
			return DamageData.Efficacy.Bad;
		}
	}

	/// <summary>
	/// ダメージ条件データに合致した時に実行するダメージなし処理
	/// </summary>
	/// <param name="param">ダメージ条件データ.</param>
	/// <param name="damageData">ダメージデータ.</param>
	protected void InvalidSkillDamage(DamageDataParam param, DamageData damageData)
	{
		// Only a param carrying the invalid-skill-damage message zeroes the damage. Normal,
		// element and HP-rate damage are all set to 0 on the shared damageData.
		if (param.Message != Monster.DamageDataParamMessage_InValidSkillDamage)
		{
			return;
		}
		damageData.DamageValue = 0;
		damageData.ElementDamageValue = 0;
		damageData.HpRateDamageValue = 0;
	}
	/// <summary>
	/// ダメージを受けない条件の有効・無効切替
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetInvalidSkillDamage(bool active)
	{
		if (active)
		{
			// Enabling registers key 1003 with the action-skill check and the matching message, so
			// DamageDataParamCallBack sends matching hits to InvalidSkillDamage. Enabling again
			// reuses the same component.
			DamageDataParam param = SetupDamageDataParam(1003);
			param.SetCheckActionSkill(true);
			param.Message = Monster.DamageDataParamMessage_InValidSkillDamage;
		}
		else
		{	// 削除する方が負荷が少ない.
			// Disabling destroys the component, so enabling again later creates a fresh one that
			// has only these settings.
			RemoveDamageDataParam(1003);
		}
	}
	#endregion

	#region DefenceData

	/// <summary>
	/// 何かしら耐久条件データが登録されているか
	/// </summary>
	/// <returns><c>true</c> if this instance has defence data param; otherwise, <c>false</c>.</returns>
	private bool HasDefenceDataParam()
	{
		// This is true when at least one defence condition is registered.
		return defenceDataParams.Count > 0;
	}
	/// <summary>
	/// 耐久条件データ取得.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected DefenceDataParam GetDefenceDataParam(int key)
	{
		return this.defenceDataParams.Find(p => p.Key == key);
	}

	/// <summary>
	/// 耐久条件データ登録 部位クラスタを指定する場合.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="clusterId">部位値ID.</param>
	protected DefenceDataParam SetupDefenceDataParam(int key, int clusterId)
	{
		// When the key already exists, the existing param is returned and clusterId is ignored.
		// Setup runs only for a new component.
		DefenceDataParam param = this.GetDefenceDataParam(key);
		if (param == null)
		{
			param = base.gameObject.AddComponent<DefenceDataParam>();
			param.Key = key;
			param.Setup(this, clusterId);
			defenceDataParams.Add(param);
		}

		return param;
	}

	/// <summary>
	/// 耐久条件データ登録 部位クラスタ値を直接指定する場合.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="defence">部位クラスタ値.</param>
	protected DefenceDataParam SetupDefenceDataParam(int key, StageObject.Defence defence)
	{
		// This matches the clusterId overload, but the new component is set up from a Defence
		// value. An existing key again keeps its first settings.
		DefenceDataParam param = this.GetDefenceDataParam(key);
		if (param == null)
		{
			param = base.gameObject.AddComponent<DefenceDataParam>();
			param.Key = key;
			param.Setup(this, defence);
			defenceDataParams.Add(param);
		}

		return param;
	}

	/// <summary>
	/// 耐久条件データセットアップ オーダリング.
	/// </summary>
	/// <param name="args">引数.</param>
	protected void SetupDefenceDataParamOrdering(object[] args)
	{
		int key = (int)args[0];
		int clusterId = (int)args[1];
		this.SetupDefenceDataParam(key, clusterId);
	}
	/// <summary>
	/// 現在の値をセットする
	/// </summary>
	/// <param name="key">Key.</param>
	protected void SetDefenceDataParamCurrentKey(int key)
	{
		// This only stores the key. It does not check that a defence param with that key exists.
		this.defenceDataParamCurrentKey = key;
	}
	#endregion DefenceData

	#region ForceMovePlayer
	/// <summary>
	/// 強制移動中か.
	/// </summary>
	public bool IsForceMovePlayer
	{
		get { return this.isForceMovePlayer; }
	}

	/// <summary>
	/// 強制移動プレイヤーのデータ取得.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected ForceMovePlayerParam GetForceMovePlayerParam(int key)
	{
		return this.forceMovePlayerParams.Find(p => p.Key == key);
	}
	/// <summary>
	/// 強制移動プレイヤーのデータ設定 セットアップ専用.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected ForceMovePlayerParam SetupForceMovePlayerParam(int key)
	{
		// Unlike the other Setup methods, this one sets Owner directly and calls no Setup method
		// on the new component.
		ForceMovePlayerParam param = this.GetForceMovePlayerParam(key);
		if (param == null)
		{
			param = base.gameObject.AddComponent<ForceMovePlayerParam>();
			param.Key = key;
			param.Owner = this;
			forceMovePlayerParams.Add(param);
		}

		return param;
	}

	/// <summary>
	/// 強制移動プレイヤーのパラメーターセット.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="radius">半径.</param>
	/// <param name="moveSpeed">動く速さ.</param>
	/// <param name="degree">円弧角度.</param>
	/// <param name="t">センタートランスフォーム.</param>
	/// <param name="stopDist">停止する距離</param>
	protected ForceMovePlayerParam SetForceMovePlayerParam(int key, float radius, float moveSpeed, float degree, Transform t, float stopDist = 0.0f)
	{
		// Every field is overwritten on each call. Omitting stopDist resets StopDistance to 0.
		ForceMovePlayerParam param = this.SetupForceMovePlayerParam(key);
		param.Radius = radius;
		param.MoveSpeed = moveSpeed;
		param.Degree = degree;
		param.StopDistance = stopDist;
		param.CenterTransform = t;
		return param;
	}

	/// <summary>
	/// 強制移動プレイヤーのパラメーターセット 名指し専用.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="radius">半径.</param>
	/// <param name="moveSpeed">動く速さ.</param>
	/// <param name="degree">円弧角度.</param>
	/// <param name="transformName">トランスフォーム名.</param>
	protected ForceMovePlayerParam SetForceMovePlayerParam(int key, float radius, float moveSpeed, float degree, string transformName)
	{
		// The centre is whatever SearchTransform returns for the name, and the stop distance is
		// fixed at 0.
		return this.SetForceMovePlayerParam(key, radius, moveSpeed, degree, this.SearchTransform(transformName), 0.0f);
	}

	/// <summary>
	/// 強制移動プレイヤーのパラメーターセット 名指し専用のオーダリング.
	/// </summary>
	/// <param name="args">引数.</param>
	protected void SetForceMovePlayerParamOrdering(object[] args)
	{
		int key = (int) args[0];
		// These arguments must be boxed floats. A boxed double or int would make the unboxing cast
		// throw.
		float radius = (float) args[1];
		float moveSpeed = (float) args[2];
		float degree = (float) args[3];
		string transformName = (string) args[4];

		this.SetForceMovePlayerParam(key, radius, moveSpeed, degree, transformName);
	}

	/// <summary>
	/// 強制移動プレイヤーのデータ開始.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected ForceMovePlayerParam StartForceMovePlayerParam(int key)
	{
		// Both Start and Stop go through Setup, so using an unknown key creates the component and
		// then sets its enabled flag.
		ForceMovePlayerParam param = this.SetupForceMovePlayerParam(key);

		param.enabled = true;

		return param;
	}

	/// <summary>
	/// 強制移動プレイヤーのデータ終了.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected ForceMovePlayerParam StopForceMovePlayerParam(int key)
	{
		ForceMovePlayerParam param = this.SetupForceMovePlayerParam(key);

		param.enabled = false;

		return param;
	}

	protected void AllStopForceMovePlayerParam()
	{
		// Each key comes from the list itself, so StopForceMovePlayerParam always finds an
		// existing component and the list does not grow while the loop runs.
		for (int i = 0; i < this.forceMovePlayerParams.Count; ++i)
		{
			ForceMovePlayerParam param = this.forceMovePlayerParams[i];
			this.StopForceMovePlayerParam(param.Key);
		}
	}

	/// <summary>
	/// プレイヤー個々に強制移動を実行する（Ordering）.
	/// </summary>
	/// <param name="args">
	/// [moveSpeed][areaRadius][transformName(省略可)]
	///  </param>
	protected void StartForceMoveWithPlayer(object[] args)
	{
		float moveSpeed = (float)args[0];
		float areaRadius = (float)args[1];
		Transform t = this.myTransform;
		// The third argument is optional. If it is missing or empty, the centre stays at the
		// monster's own transform.
		if (2 < args.Length)
		{
			string name = (string)args[2];
			if (!string.IsNullOrEmpty(name))
			{
				t = this.SearchTransform(name);
			}
		}

		StartForceMoveWithPlayer(moveSpeed, areaRadius, t);
	}

	/// <summary>
	/// プレイヤー個々に強制移動を実行する
	/// </summary>
	/// <param name="moveSpeed">速さ.</param>
	/// <param name="areaRadius">範囲(0か無指定は無制限).</param>
	protected virtual void StartForceMoveWithPlayer(float moveSpeed, float areaRadius = 0f, Transform t = null)
	{
		// These fields are the shared state that UpdateForceMoveWithPlayer reads. A null transform
		// falls back to myTransform, so the centre is never null after Start.
		this.isForceMovePlayer = true;
		this.forceMoveSpeed = moveSpeed;
		this.forceMoveAreaRadius = areaRadius;
		this.forceMoveTransform = t;
		if (this.forceMoveTransform == null)
		{
			this.forceMoveTransform = this.myTransform;
		}
	}
	/// <summary>
	/// プレイヤー個々に強制移動を終了する.
	/// </summary>
	protected virtual void StopForceMoveWithPlayer()
	{
		// forceMoveTransform is not reset here. The next Start call replaces it.
		this.isForceMovePlayer = false;
		this.forceMoveSpeed = 0f;
		this.forceMoveAreaRadius = 0f;
	}
	/// <summary>
	/// プレイヤー個々に強制移動を実行する-Update処理.
	/// </summary>
	protected virtual void UpdateForceMoveWithPlayer()
	{
		if (!this.IsForceMovePlayer)
		{	// 未実行.
			return;
		}
		// Only a speed of exactly zero stops the movement. The impl pushes characters along the
		// direction from the centre, so a positive speed pushes them outward and a negative speed
		// pulls them inward.
		if (this.forceMoveSpeed == 0f)
		{	// 速度なし.
			return;
		}

		// With a radius of 0 or less, every friend is a candidate. Otherwise FindAll builds a new
		// list that keeps only the characters accepted by IsInsideRadius, which receives the
		// offset of the centre from the monster and the radius.
		List<Character> characterList = Singleton<CharacterManager>.I.GetFriends();
		if (0f < this.forceMoveAreaRadius)
		{	// 範囲指定あり.
			characterList = characterList.FindAll(
				o => IsInsideRadius(o, this.forceMoveTransform.position - this.myTransform.position, this.forceMoveAreaRadius));
		}
		for (int i = 0; i < characterList.Count; ++i)
		{
			Character character = characterList[i];
			// Inactive, dead or ghost characters, characters without an enabled
			// CharacterController, and characters that reject pushing are all skipped before any
			// movement is applied.
			if (!character.gameObject.activeInHierarchy)
			{	// 非アクティブ.
				continue;
			}
			if (character.IsDead())
			{	// 死亡.
				continue;
			}
			if (character.characterController == null)
			{
				continue;
			}
			if (!character.characterController.enabled)
			{	// コリジョン無効.
				continue;
			}
			if (!character.IsEnablePush())
			{	// 押し出し効果を受けない対象.
				continue;
			}
			if (character.IsGhost)
			{	// ゴースト状態では移動しない.
				continue;
			}
			this.UpdateForceMoveWithPlayer_impl(character);
		}
	}
	/// <summary>
	/// プレイヤー個々に強制移動を実行する-フラグ制御以外の処理.
	/// </summary>
	/// <param name="c">対象キャラ.</param>
	protected virtual void UpdateForceMoveWithPlayer_impl(Character c)
	{
		if (c.characterController == null)
		{	// コリジョンがない.
			return;
		}
		// The direction is flattened and normalised. A character standing exactly on the centre
		// gets a zero vector from Normalize, so it does not move.
		Vector3 dir = c.myTransform.position - this.forceMoveTransform.position;
		dir.y = 0f;
		dir.Normalize();
		// SimpleMove takes a speed in units per second, ignores y and applies gravity. For
		// example, a speed of 3 moves a character 3 units per second away from the centre.
		c.characterController.SimpleMove(dir * this.forceMoveSpeed);
	}
	#endregion ForceMovePlayer
	#region PreLoadExtendData

	/// <summary>
	/// 追加でロード必要な情報のパスを取得する
	/// </summary>
	public static List<string> GetPreLoadExtendDataPaths(QuestGenerateModel.Stage.EnemyParam enemyParam, QuestGenerateModel.Stage stage)
	{
		List<string> paths = null;
		// Only script numbers 2033 and 2104 add paths. Any other script number returns null, not
		// an empty list.
		int scriptNo = Monster.GetScriptNo((int)enemyParam.monsterId);
		switch (scriptNo)
		{
			case 2033:
				paths = Monster_2033.GetPreLoadExtendDataPaths(enemyParam, stage);
				break;
			case 2104:
				paths = Monster_2104.GetExtendAssetPath();
				break;
		}
		return paths;
	}
	/// <summary>
	/// 拡張武器のプレハブを取得
	/// </summary>
	public static void GetExtendWeaponPrefabIds(QuestGenerateModel.Monster monster, List<int> ids)
	{
		// The results are appended to the caller's list. Script 2104 adds one bullet id, 2124 adds
		// its list of ids, and any other number adds nothing.
		int scriptNo = Monster.GetScriptNo(monster.id);
		switch (scriptNo)
		{
			case 2104:
				ids.Add(Monster_2104.GetBulletId());
				break;
			case 2124:
				ids.AddRange(Monster_2124.GetBulletIds());
				break;
		}
	}
	/// <summary>
	/// 拡張SEを取得
	/// </summary>
	public static void GetExtendSENames(QuestGenerateModel.Monster monster, List<string> selists)
	{
		int scriptNo = Monster.GetScriptNo(monster.id);
		switch (scriptNo)
		{
			case 2104:
				// Only script 2104 adds this one fixed sound effect name.
				selists.Add("se_as_12104005_3");
				break;
		}
	}
	#endregion
	#region Parameter
	/// <summary>
	/// パラメータを設定する
	/// </summary>
	public void SetParameter<T>(string key, T value)
	{
		// The indexer inserts the key or overwrites its value. eej is then called with the key and
		// the value just stored. No coop sync happens here.
		_parameters[key] = value;
		eej(key, _parameters[key]);
	}
	/// <summary>
	/// パラメータを取得する
	/// </summary>
	public T GetParameter<T>(string key)
	{
		// A missing key, or one that IsParameter rejects, gives default(T), such as 0 for int or
		// false for bool.
		if (IsParameter<T>(key))
		{
			return (T)_parameters[key];
		}
		return default(T);
	}
	/// <summary>
	/// パラメータはTか
	/// </summary>
	public bool IsParameter<T>(string key)
	{
		// False is returned only when the key is missing, or when T differs from the stored
		// value's type and is a subclass of it. Every other case returns true, including a null
		// stored value.
		object param;
		if (!_parameters.TryGetValue(key, out param))
		{
			return false;
		}
		if (param != null)
		{
			System.Type pType = typeof(T);
			System.Type p0Type = param.GetType();
			if (pType != p0Type && pType.IsSubclassOf(p0Type))
			{
				return false;
			}
		}
		return true;
	}

	protected void SetParameterIntOrdering(object[] args)
	{
		var key = (string)args[0];
		var value = (int)args[1];
		SetParameter(key, value);
	}

	protected void AddParameterInt(string key, int value)
	{
		// A missing key counts from 0. For example, adding 5 to an empty key stores 5, and adding
		// 5 again stores 10. This goes through SetParameter directly, so it is never synced.
		var current = GetParameter<int>(key);
		var newValue = current + value;
		SetParameter(key, newValue);
	}

	protected void AddParameterIntOrdering(object[] args)
	{
		var key = (string)args[0];
		var value = (int)args[1];
		AddParameterInt(key, value);
	}

	protected void SetParameterBoolOrdering(object[] args)
	{
		var key = (string)args[0];
		var value = (bool)args[1];
		SetParameter(key, value);
	}

	protected void SetParameterBoolRevers(string key)
	{
		// A missing key reads as false, so the first toggle stores true.
		var current = GetParameter<bool>(key);
		SetParameter(key, !current);
	}

	protected void CheckParameterBoolWithPlayEnemySkill(string key, int skillNo, bool invert)
	{
		var current = GetParameter<bool>(key);
		// With invert set to false the skill runs when the value is true. With invert set to true
		// it runs when the value is false, which includes a missing key.
		if (current == !invert)
		{
			Skill(GetEnemySkillId(skillNo));
		}
	}

	/// <summary>
	/// 指定のキーのパラメタを見て、
	/// 指定の敵スキルを指定の条件で呼び出す
	/// [key][skillNo][invert]
	/// </summary>
	protected void CheckParameterBoolWithPlayEnemySkillOrdering(object[] args)
	{
		var key = (string)args[0];
		var skillNo = (int)args[1];
		var invert = (bool)args[2];
		CheckParameterBoolWithPlayEnemySkill(key, skillNo, invert);
	}

	/// <summary>
	/// 指定のキーのパラメタを見て、
	/// 指定の条件でメッセージを発する
	/// </summary>
	protected void CheckParameterBoolWithAIPostMessage(string key, string msg, bool invert)
	{
		var current = GetParameter<bool>(key);
		if (current == !invert)
		{
			OnMessageTrriger(msg);
		}
	}

	/// <summary>
	/// 指定のキーのパラメータを見て、
	/// 指定の条件でメッセージを発する、オーダリング版
	/// [key][msg][invert]
	/// </summary>
	protected void CheckParameterBoolWithAIPostMessageOrdering(object[] args)
	{
		var key = (string)args[0];
		var msg = (string)args[1];
		var invert = (bool)args[2];
		CheckParameterBoolWithAIPostMessage(key, msg, invert);
	}

	/// <summary>
	/// bool値のパラメーターをセットする
	/// </summary>
	protected void SetParameterBool(string key, bool value)
	{
		// The value is set locally when sync is off, there is no stage enemy data, or the monster
		// is not a boss. For a synced boss only the room owner stores the value and broadcasts it,
		// and on other clients this call changes nothing.
		if (!CoopManager.IsSynchronize || this.stageEnemyData == null || !this.stageEnemyData.data.IsBoss())
		{
			SetParameter(key, value);
			return;
		}
		if  (Singleton<CoopManager>.I.IsRoomOwner())
		{
			SetParameter(key, value);
			SendParameter(key, value);
		}
	}
	/// <summary>
	/// The packet carries this monster's stage object id so that receivers can find the monster.
	/// </summary>
	protected void SendParameter(string key, bool value)
	{
		Coop_Model_MonsterParameterBool model = new Coop_Model_MonsterParameterBool();
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		model.Key = key;
		model.BoolValue = value;
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterBool>(model);
	}
	/// <summary>
	/// This packet goes only to the host, not to every player.
	/// </summary>
	protected void SendParameterToHost(string key, bool value)
	{
		Coop_Model_MonsterParameterBool model = new Coop_Model_MonsterParameterBool();
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		model.Key = key;
		model.BoolValue = value;
		Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_MonsterParameterBool>(model);
	}

	/// <summary>
	/// int値のパラメーターをセットする
	/// </summary>
	/// <param name="key">key.</param>
	/// <param name="value">Value.</param>
	protected void SetParameterInt(string key, int value)
	{
		if (!CoopManager.IsSynchronize || this.stageEnemyData == null || !this.stageEnemyData.data.IsBoss())
		{
			SetParameter(key, value);
			return;
		}
		if  (Singleton<CoopManager>.I.IsRoomOwner())
		{
			SetParameter(key, value);
			SendParameter(key, value);
		}
	}

	/// <summary>
	/// int値のパラメーターをセットデータを送信する
	/// </summary>
	protected void SendParameter(string key, int value)
	{
		// This is the int version of the broadcast, with the value in IntegerValue.
		Coop_Model_MonsterParameterInt model = new Coop_Model_MonsterParameterInt();
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		model.Key = key;
		model.IntegerValue = value;
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterInt>(model);
	}
	/// <summary>
	/// int値のパラメーターをセットデータを送信する(ホストにのみ)
	/// </summary>
	protected void SendParameterToHost(string key, int value)
	{
		Coop_Model_MonsterParameterInt model = new Coop_Model_MonsterParameterInt();
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		model.Key = key;
		model.IntegerValue = value;
		Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_MonsterParameterInt>(model);
	}

	/// <summary>
	/// 内部パラメータが変化した時のイベント
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	protected virtual void OnParameterChangedImpl(string key, object value)
	{
		switch(key)
		{
		// A change to the random-seed key re-initialises this monster's random generator with the
		// value, which must be a boxed int. Other keys are ignored here, and subclasses can
		// override this to handle them.
		case ParameterKey_RandomSeed:
			int seed = (int)value;
			InitRandom(seed);
			break;
		}
	}
	#endregion Parameter

	#region PopEnemyParam

	/// <summary>
	/// ポップ敵条件のデータ取得.
	/// </summary>
	/// <param name="key">登録キー.</param>
	protected PopEnemyParam GetPopEnemyParam(int key)
	{
		// Returns null when no pop param has the key.
		return this.popEnemyParams.Find(p => p.Key == key);
	}

	/// <summary>
	/// ポップ敵条件のデータ取得.
	/// </summary>
	protected List<PopEnemyParam> GetPopEnemyParamAll()
	{
		// The live list is returned, not a copy, so any change the caller makes affects the
		// registry itself.
		return this.popEnemyParams;
	}

	/// <summary>
	/// ポップ敵条件のデータセット.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="clusterId">部位値ID.</param>
	protected PopEnemyParam SetupPopEnemyParam(int key, int clusterId)
	{
		// Setup and SetPopEnemyData run only when the component is created. An existing key keeps
		// its original cluster.
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param == null)
		{
			param = base.gameObject.AddComponent<PopEnemyParam>();
			param.Key = key;
			param.Setup(this, clusterId);
			param.SetPopEnemyData();
			popEnemyParams.Add(param);
		}

		return param;
	}

	protected void SetPopEnemyParamOrdering(object[] args)
	{
		int key = (int) args[0];
		int clusterId = (int) args[1];
		PopEnemyParam popEnemyParam = this.SetupPopEnemyParam(key, clusterId);
		if (popEnemyParam != null)
		{
			// HP sync is applied on every call, even to an existing param. The optional third
			// argument defaults to false.
			popEnemyParam.SetSyncOwnerHp((args.Length > 2) ? (bool)args[2] : false);
		}
	}

	/// <summary>
	/// ポップ敵条件のトランスフォームセット 指名用.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="transformName">トランスフォーム名.</param>
	protected void SetPopEnemyParamTransform(int key, string transformName)
	{
		// Unknown keys are ignored without any error, because this uses Get rather than Setup.
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			param.SetTransform(transformName);
		}
	}

	/// <summary>
	/// ポップ敵条件のトランスフォームセットのオーダリング.
	/// </summary>
	/// <param name="args">引数.</param>
	protected void SetPopEnemyParamTransformOrdering(object[] args)
	{
		int key = (int) args[0];
		string transformName = (string) args[1];

		this.SetPopEnemyParamTransform(key, transformName);
	}

	protected void SetPopEnemyParamTransforms(int key, string[] transformName)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			// Existing transforms are cleared first, so the given names replace the list in their
			// array order.
			param.ClearTransform();
			foreach(var name in transformName)
			{
				param.SetTransform(name);
			}
		}
	}

	protected void SetPopEnemyParamTransformsOrdering(object[] args)
	{
		// key．指定キー
		int key = (int) args[0];
		// Count. 使用数
		int Count = (int)args[1];
		// shuffle. ランダム？
		bool shuffle = (bool)args[2];

		// transformNames. 名前リスト
		string[] transformNames = ((string) args[3]).Split(new char[]{','});

		//　ランダム
		if (shuffle)
		{
			// Shuffle orders the names by random Guid keys and takes Count of them, so a Count of
			// 0 gives no names. Without shuffle, a Count of 0 keeps them all. For example, "a,b,c"
			// with Count 2 gives two random names when shuffled, and "a,b" otherwise.
			transformNames = transformNames.OrderBy( i => Guid.NewGuid() ).Take( Count ).ToArray();
		}
		else if(Count > 0)
		{
			// Array.Resize sets the array length to Count and keeps the names from the front.
			Array.Resize(ref transformNames, Count);
		}

		this.SetPopEnemyParamTransforms(key, transformNames);
	}

	/// <summary>
	/// ポップ敵条件のトランスフォームセット.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="spawnId">スポーンID.</param>
	protected void SetPopEnemyParamSpawnPoint(int key, int spawnId, bool affectRot)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			// An unknown spawn id leaves the param unchanged. When the spawn point is found, layer
			// checking is always switched off.
			EnemySpawnPoint spawn = Singleton<StageManager>.I.GetEnemySpawnPoint(spawnId);
			if (spawn != null)
			{
				param.SetTransform(spawn.transform);
				param.SetIgnoreCheckLayer(true);
				param.SetAffectSpawnPointRotate(affectRot);
			}
		}
	}

	protected void SetPopEnemyParamSpawnPoints(int key, string[] ids)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			param.ClearTransform();
			foreach(var id in ids)
			{
				// int.Parse throws on any entry that is not a number, including one with spaces
				// left over from the comma split.
				int _id = int.Parse(id);
				EnemySpawnPoint spawn = Singleton<StageManager>.I.GetEnemySpawnPoint(_id);
				if (spawn != null)
				{
					param.SetTransform(spawn.transform);
					param.SetIgnoreCheckLayer(true);
				}
			}
		}
	}

	protected void SetPopEnemyParamSpawnPointOrdering(object[] args)
	{
		int key = (int) args[0];
		int spawnId = (int) args[1];
		// The optional third argument lets the spawn point's rotation affect the popped enemies,
		// and it defaults to false.
		bool affectRot = (args.Length > 2) ? (bool)args[2] : false;

		this.SetPopEnemyParamSpawnPoint(key, spawnId, affectRot);
	}

	protected void SetPopEnemyParamSpawnPointsOrdering(object[] args)
	{
		// key．指定キー
		int key = (int) args[0];
		// Count. 使用数
		int Count = (int)args[1];
		// shuffle. ランダム？
		bool shuffle = (bool)args[2];

		// ids. IDリスト
		string[] ids = ((string) args[3]).Split(new char[]{','});

		//　ランダム
		if (shuffle)
		{
			// The ids are chosen by the same rules as the transform names: shuffle picks Count at
			// random, and otherwise the first Count are kept.
			ids = ids.OrderBy( i => Guid.NewGuid() ).Take( Count ).ToArray();
		}
		else if (Count > 0)
		{
			Array.Resize(ref ids, Count);
		}

		this.SetPopEnemyParamSpawnPoints(key, ids);
	}
	/// <summary>
	/// ポップ敵条件のOncePopCount（一度に出す数）設定.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="oncePopCount">一度に出す数.</param>
	protected void SetPopEnemyParamOncePopCount(int key, int oncePopCount)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			// The value is stored without any range check.
			param.OncePopCount = oncePopCount;
		}
	}

	/// <summary>
	/// ポップ敵条件のOncePopCount（一度に出す数）設定のオーダリング.
	/// </summary>
	/// <param name="args">引数.</param>
	protected void SetPopEnemyParamOncePopCountOrdering(object[] args)
	{
		int key = (int) args[0];
		int oncePopCount = (int) args[1];
		this.SetPopEnemyParamOncePopCount(key, oncePopCount);
	}
	/// <summary>
	/// ポップ敵条件のOncePopCount（一度に出す数）にポップ数の最大値を設定する.
	/// </summary>
	protected void SetPopEnemyParamOncePopCountMax(int key)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			// This sets the per-pop count to the param's maximum, so one pop can spawn up to that
			// maximum.
			param.OncePopCount = param.GetPopEnemyCountMax();
		}
	}

	/// <summary>
	/// ポップ敵をポップさせる
	/// </summary>
	/// <param name="key">Key.</param>
	protected void PopEnemyWithPopEnemyParam(int key)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			param.PopEnemy();
		}
	}

	/// <summary>
	/// ポップ敵をターゲットの位置にポップさせる
	/// </summary>
	/// <param name="key">Key.</param>
	private void PopEnemyTargetPosition(int key)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			// 量制限解除
			param.OncePopCount = param.GetPopEnemyCountMax();

			if (targetObject != null)
			{
				// Enemies pop only when a target exists. Each one is then moved to the target's
				// position.
				List<Character> enemys = param.PopEnemy();
				for (int i=0; i<enemys.Count; ++i)
				{
					Character enemy = enemys[i];
					enemy.gameObject.transform.position = targetObject.transform.position;
				}
			}
		}
	}

	/// <summary>
	/// ポップ敵条件のオーナーHP同期設定.
	/// </summary>
	/// <param name="key">登録キー.</param>
	/// <param name="isSync">同期するか.</param>
	protected void SetPopEnemyParamSyncOwnerHp(int key, bool isSync)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			param.SetSyncOwnerHp(isSync);
		}
	}
	/// <summary>
	/// ポップ敵条件のオーナーHP同期設定のオーダリング.
	/// </summary>
	/// <param name="args">引数.</param>
	protected void SetPopEnemyParamSyncOwnerHpOrdering(object[] args)
	{
		int key = (int)args[0];
		bool isSync = (bool)args[1];
		this.SetPopEnemyParamSyncOwnerHp( key, isSync);
	}

	protected void SetPopEnemyParamIgnoreCheckLayer(int key, bool flag)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			param.SetIgnoreCheckLayer(flag);
		}
	}

	protected void SetPopEnemyParamIgnoreCheckLayerOrdering(object[] args)
	{
		int key = (int) args[0];
		bool flag = (bool) args[1];
		this.SetPopEnemyParamIgnoreCheckLayer(key, flag);
	}

	/// <summary>
	/// 指定の位置にポップ敵条件を起動
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="t">T.</param>
	public PopEnemyParam PopEnemyAtPosition(int key, Transform t)
	{
		var param = GetPopEnemyParam (key);
		if (param != null)
		{
			// The transform list is left holding t after the pop, unlike PopEnemyAtNamedTransform,
			// which clears it again. The host is notified after the local pop.
			param.ClearTransform ();
			param.SetTransform (t);
			param.PopEnemy (t);
			SyncPopEnemy (key, t);
		}
		return param;
	}

	protected void PopEnemyAtNamedTransform(object[] args)
	{
		int key = (int) args[0];
		int popCount = (int) args[1];
		string transName = (string) args[2];
		// The transform is looked up by name. The given pop count replaces OncePopCount for good.
		Transform t = SearchTransform(transName);
		var param = GetPopEnemyParam (key);
		if (param != null)
		{
			param.OncePopCount = popCount;
			param.ClearTransform ();
			param.SetTransform (t);
			param.PopEnemy (t);
			SyncPopEnemy (key, t);
			param.ClearTransform ();
		}
	}

	void SyncPopEnemy(int key, Transform t)
	{
		// A pop is reported only when t is not null, sync is on and this client is not the host.
		// The report goes to the host with this monster's id and t's stage object id.
		if (t == null)
			return;
		if (!CoopManager.IsSynchronize)
			return;
		if (Singleton<CoopManager>.I.IsHostPlayer())
			return;
		Coop_Model_PopEnemy model = new Coop_Model_PopEnemy();
		model.key = key;
		model.transId = Singleton<StageManager>.I.GetStageObjectId (t.gameObject.GetComponent<StageObject> ());
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_PopEnemy>(model);
	}

	/// <summary>
	/// ポップした敵の数
	/// </summary>
	/// <returns>The pop enemy param poped count.</returns>
	public int GetPopEnemyParamPopedCount(int key)
	{
		int count = 0;
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			// An unknown key counts as 0.
			count = param.GetPopedEnemyCount();
		}
		return count;
	}
	/// <summary>
	/// ポップした敵の数
	/// </summary>
	/// <returns>The pop enemy param poped count.</returns>
	public int GetPopEnemyParamPopedCountAll()
	{
		int count = 0;
		foreach( PopEnemyParam param in popEnemyParams )
		{
			if (param != null)
			{
				// This sums over every registered param. The null check also skips components that
				// Unity has already destroyed.
				count += param.GetPopedEnemyCount(true);
			}
		}
		return count;
	}
	/// <summary>
	/// ポップする敵の最大数
	/// </summary>
	/// <returns>The pop enemy param pop count max.</returns>
	public int GetPopEnemyParamPopCountMax(int key)
	{
		// An unknown key returns int.MaxValue, so a missing key reads as having no upper bound.
		int count = int.MaxValue;
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			count = param.GetPopEnemyCountMax();
		}
		return count;
	}

	/// <summary>
	/// 出現中の敵を即座に殺す
	/// </summary>
	protected void PopEnemyParamDeath(int key)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			// Death is called on each popped enemy that the param hands to the callback.
			param.GetPopEnemyCallBack((Character c) => {
				c.Death();
			});
		}
	}
	/// <summary>
	/// 出現中の敵を即座に削除する
	/// </summary>
	protected void PopEnemyParamDestroy(int key)
	{
		PopEnemyParam param = this.GetPopEnemyParam(key);
		if (param != null)
		{
			foreach (Character c in param.GetPopEnemyFromCache())
			{
				// The GameObject of each cached enemy is destroyed. Unity completes the
				// destruction at the end of the frame.
				GameObject.Destroy(c.gameObject);
			}
		}
	}
	#endregion

}
