/*
 * Runs a boss that switches modes, grabs nearby player characters at a catch point, and pulses a
 * shader outline on some of its models. Start binds the ModeId AI parameter, attaches an eye
 * effect, starts a continuous parent motion and collects the special materials. Update retries the
 * AI binding, pulls in-range players into the catch and animates the shader. StartCatch, EndCatch,
 * ReleaseChara and CatchDamage share catcherRadius and CatchTransform to open, close and damage
 * the catch. Death starts a final skill, OnActionEnd completes it, and Damage is ignored in
 * between.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// #02031 金猫 シェルダム.
/// </summary>
public partial class Monster_2031 : BossMonster
{
	/// <summary>
	/// モード番号.
	/// </summary>
	private int modeId;

	/// <summary>
	/// 範囲捕獲半径.
	/// </summary>
	private float catcherRadius;

	/// <summary>
	/// 最後スキル中フラグ.
	/// </summary>
	private bool isLastSkill;

	/// <summary>
	/// AI制御.
	/// </summary>
	private AIRuntimeController aiRuntimeController;

	/// <summary>
	/// モードID.
	/// </summary>
	private AISystem.IntParameter modeIdParameter;

	/// <summary>
	/// シェルダム眼.
	/// </summary>
	private EffectController zoneEyeEffect;

	/// <summary>
	/// 変化時間.
	/// </summary>
	private float growTime = 0f;

	/// <summary>
	/// 死亡時の変化時間.
	/// </summary>
	private float growTimeDead = 0f;

	/// <summary>
	/// 加工してくれる素材の一覧.
	/// </summary>
	private Material[] m_materials;

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		EnemyAIController eac = controller as EnemyAIController;
		if (null != eac)
		{
			aiRuntimeController = eac.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				// モードID.
				modeIdParameter = aiRuntimeController.controller.GetParameter("ModeId") as AISystem.IntParameter;
				if (null != modeIdParameter)
				{
					// Pushes the current modeId, zero unless OnModeChange ran earlier, so the AI
					// starts in step with this object.
					modeIdParameter.Value = modeId;
				}
			}
		}

		// The eye effect is parented to the EyeL_pos bone so it follows the head.
		Transform eyeTransform = StageObject.FindTransformInChildren(myTransform, "EyeL_pos");

		zoneEyeEffect = Singleton<EffectManager>.I.Create((int)Monster.Effect.DagurasuZoonEye, eyeTransform);
		zoneEyeEffect.Parent = eyeTransform;

		// Starts the continuous parent motion skill as soon as the boss is set up.
		Skill(GetEnemySkillId((int)ActionSkillId.ContinueMotionParent));

		// Materials are collected once here; renderers or materials added later are not picked up.
		initSpecialMaterial();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// AI制御初期化チェック.
		if (null == aiRuntimeController)
		{
			EnemyAIController eac = controller as EnemyAIController;
			if (null != eac)
			{
				// This is the late binding path. Besides pushing modeId, it resets the boss to a
				// visible, hittable idle state with no caught characters; once bound, it never
				// runs again.
				aiRuntimeController = eac.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					// モードID.
					modeIdParameter = aiRuntimeController.controller.GetParameter("ModeId") as AISystem.IntParameter;
					if (null != modeIdParameter)
					{
						modeIdParameter.Value = modeId;
					}

					// 状態表示設定.
					SetShowRender(true);

					// 自身当判定有効.
					SetHitMode(true);

					// 捕縛キャラ解放.
					ReleaseAllCatchCharacter(false);

					// 待機.
					Idle(false);
				}
			}
		}

		// 捕縛.
		UpdateCatchChara();

		// 特殊なマテリアル対応
		UpdateSpecialMaterial();
	}

	/// <summary>
	/// Motion PlayRun.
	/// </summary>
	public override void PlayMotionRun()
	{
		// Running reuses the walk motion.
		PlayMotionWalk();
	}

	/// <summary>
	/// 頭の影の作成.
	/// </summary>
	protected override void SetupShadow()
	{
		// Bones are searched only while the list is empty, so repeated setup calls do not
		// duplicate shadows.
		if (shadows.Count == 0)
		{
			string[] bones = new string[] { "Hair2_B", "ForeArm_L", "ForeArm_R", "Wing3_L", "Wing3_R", "LowerLeg_L", "LowerLeg_R", "Spine1"  };
			SearchShadows(bones, myTransform, ref shadows);
		}

		// 影サイズ.
		SetupShadow(0.9f, false, false);
	}

	/// <summary>
	/// ダメージ.
	/// </summary>
	/// <param name="damage">ダメージ情報.</param>
	/// <returns>ダメージ値.</returns>
	public override int Damage(DamageData damage)
	{
		// During the final skill every hit returns 0 before the base damage logic runs.
		if (isLastSkill)
		{
			// 最後スキル中はダメージを受けない.
			return 0;
		}

		CharacterStateAction action = this.StateContext.CurrentState as CharacterStateAction;
		// While the Action02 skill is the current action, hits still go through base.Damage, but
		// with their physical and elemental values set to zero.
		if (action != null && GetEnemySkillId((int)ActionSkillId.Action02) == action.SkillId)
		{
			// 捕獲許容スキル中は、ダメージを受けない.
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}

		return base.Damage(damage);
	}

	/// <summary>
	/// 死亡.
	/// </summary>
	public override void Death()
	{
		// Once the final skill has started, further Death calls do nothing, so drops and the death
		// record happen once.
		if (isLastSkill)
		{
			// 通常のものはすでに最後のスキルを実行している.
			return;
		}

		// ドロップ.
		DropItems(items.ToArray());

		// 死亡数確認.
		DeathEnemyRecode();

		// 自身当判定無効.
		SetHitMode(false);

		IsTargetable = false;

		// Only the original or standalone instance stops AI thinking and starts the final skill.
		if (IsOriginal || IsStandalone)
		{
			if (controller is EnemyAIController)
			{
				controller.isStopThinking = true;
			}

			// 最後スキル用リーアクション初期化.
			Idle(false);

			// 最後スキル用リアクションへ.
			Skill(GetEnemySkillId((int)ActionSkillId.GarbageColection));
		}

		// Set on every path through here, so any later Death call returns early and Damage returns
		// 0.
		isLastSkill = true;
	}

	/// <summary>
	/// 捕獲更新.
	/// </summary>
	protected void UpdateCatchChara()
	{
		// A zero radius means no catch is open; EndCatch sets it, and it is the initial value.
		if (catcherRadius == 0.0f || null == CatchTransform)
		{
			return;
		}

		// 範囲に入ったキャラを捕獲.
		Vector3 grabPoint = CatchTransform.position;

		List<Character> validCharacters = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (Character character in validCharacters)
		{
			// Only original or standalone characters are caught, so each client handles only the
			// characters it owns.
			if (!character.IsOriginal && !character.IsStandalone)
			{
				// プレイヤー側でないキャラは処理しない.
				continue;
			}

			// 捕食中のキャラは対象にしない.
			if (character.IsPredation())
			{
				continue;
			}

			// Compares squared distances to avoid a square root. For example, a radius of 3
			// catches centers closer than 3 units, that is a squared distance under 9.
			float distance = (character.GetCenterPosition() - grabPoint).sqrMagnitude;
			// CatchCharacter runs every frame for each character in range, including characters
			// already caught.
			if (distance < catcherRadius * catcherRadius)
			{
				// 範囲内の場合は捕獲開始更新.
				CatchCharacter(character);
			}
		}
	}

	/// <summary>
	/// 範囲捕獲開始.
	/// </summary>
	private void StartCatch(object[] args)
	{
		// args[0] is the bone name for the catch point and args[1] the base radius. Fewer than two
		// entries aborts.
		if (args.Length < 2)
		{
			return;
		}

		string node = (string)args[0];
		float radius = (float)args[1];

		// 一度捕獲したキャラは解放.
		ReleaseAllCatchCharacter(false);

		// Previously caught characters are released first, even if the bone lookup then fails and
		// no new catch opens.
		Transform nodeTransform = SearchTransform(node, false);

		if (null == nodeTransform)
		{
			return;
		}

		SetCatchTransform(nodeTransform);

		// The radius scales with the boss size. For example, radius 2 with scale 1.5 gives a catch
		// radius of 3, and with no stageEnemyData the scale stays at 1.
		float scale = 1.0f;
		if (null != stageEnemyData)
		{
			scale = stageEnemyData.param.scale;
		}

		// 範囲を設定.
		catcherRadius = scale * radius;
	}

	/// <summary>
	/// 範囲捕獲終了.
	/// </summary>
	private void EndCatch()
	{
		// A zero radius stops UpdateCatchChara from catching more characters, but those already
		// caught stay caught.
		catcherRadius = 0.0f;
	}

	/// <summary>
	/// 開放.
	/// </summary>
	private void ReleaseChara()
	{
		EndCatch();
		// Stops catching first, then releases everyone held, so nobody is caught again in the same
		// frame.
		ReleaseAllCatchCharacter(true);
	}

	/// <summary>
	/// 捕獲ダメージ命令.
	/// </summary>
	/// <param name="args">Arguments.</param>
	public void CatchDamage(object[] args)
	{
		// A current attack and an open catch point are both required; otherwise nothing is
		// damaged.
		if (currentAttack == null)
		{
			return;
		}

		if (null == CatchTransform)
		{
			return;
		}

		if (args.Length < 2)
		{
			return;
		}

		int attackId = (int)args[0];
		float radius = (float)args[1];

		// 捕まえているキャラへ直接ダメージ.
		Vector3 pos = CatchTransform.position;
		// Unlike StartCatch, the scale is read from stageEnemyData with no null check.
		float range = stageEnemyData.param.scale * radius;

		// Starts from everyone already caught, then adds owned players within range of the catch
		// point; the Contains check keeps each character in the list once.
		List<Character> list = new List<Character>(GetCatchCharacters());

		List<Character> validCharacters = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (Character character in validCharacters)
		{
			if (!character.IsOriginal && !character.IsStandalone)
			{
				// プレイヤー側でないキャラは処理しない.
				continue;
			}

			// リストに含まれている場合.
			if (list.Contains(character))
			{
				continue;
			}

			float distance = (character.GetCenterPosition() - pos).sqrMagnitude;
			if (distance < range * range)
			{
				list.Add(character);
			}
		}

		// 範囲攻撃用の当たり判定.
		AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
		// A single attack box built from currentAttack and attackId is shared by every hurt
		// character, and each is hit at its own weak point.
		foreach (var character in list)
		{
			// ダメージ送信.
			character.BeHurt(character.GetWeakPointTransform(this).gameObject, attack);
		}
	}

	/// <summary>
	/// モードチェンジ.
	/// </summary>
	/// <param name="mode">モード.</param>
	public void ChangeMode(int mode)
	{
		// モードチェンジスキル.
		int actId = 0;
		// Mode 1 plays the defense motion and mode 2 the after garbage collection skill; any other
		// mode passes 0 as the skill id.
		if (mode == 1)
		{
			actId = GetEnemySkillId((int)ActionSkillId.DefenseMotion);
		}
		else if (mode == 2)
		{
			actId = GetEnemySkillId((int)ActionSkillId.AfterGarbageColection);
		}

		// The mode change goes through a state, so the skill plays as part of that state rather
		// than being called directly.
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(mode, actId);
		this.StateContext.SetState(state);
	}

	/// <summary>
	/// モード変更時にAIから呼ばれます.
	/// </summary>
	/// <param name="id">モード番号.</param>
	public override void OnModeChange(int id)
	{
		// Keeps modeId and the AI parameter in sync; if the parameter is not bound yet, Start or
		// Update pushes modeId once it is.
		modeId = id;
		if (null != modeIdParameter)
		{
			modeIdParameter.Value = modeId;
		}
	}

	/// <summary>
	/// 警戒待機.
	/// </summary>
	private void SetStateCautionIdle()
	{
		// Replaces the current state with a caution idle that uses the three fixed values shown.
		this.StateContext.SetState(new MonsterStateCautionIdle(this, 7.0f, 10.0f, 2.0f));
	}

	/// <summary>
	/// スキル終了コールバック.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// Only the end of the final skill started in Death leads to base.Death.
		if (isLastSkill && skill.skillId == GetEnemySkillId((int)ActionSkillId.GarbageColection))
		{
			base.Death();
		}
	}

	/// <summary>
	/// 削除処理.
	/// </summary>
	protected override void OnDestroy()
	{
		if (null != zoneEyeEffect)
		{
			// The eye effect is destroyed only while the EffectManager singleton still exists.
			if (Singleton<EffectManager>.IsValid())
			{
				Singleton<EffectManager>.I.Destroy(zoneEyeEffect, true);
			}
		}

		base.OnDestroy();
	}

	/// <summary>
	/// 特殊形状の現在の状態を初期化.
	/// </summary>
	private void initSpecialMaterial(){
		// Resets both shader timers so the pulse and fade start from zero.
		growTime = 0f;
		growTimeDead = 0f;
		CollectRenderer();
	}

	/// <summary>
	/// 特殊形状の対象のマテリアルを検索する.
	/// </summary>
	private void CollectRenderer()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		if (renderers == null)
		{
			return;
		}

		// The first pass counts matching materials so the second pass can fill an array of exactly
		// that size; both passes use the same filter.
		int find = 0;
		for (int i = 0; i < renderers.Length; ++i)
		{
			Material[] materials = renderers[i].materials;
			if (materials == null)
			{
				continue;
			}

			for (int j = 0; j < materials.Length; ++j)
			{
				if (!isSpecialMaterial(materials[j]))
				{
					continue;
				}
				++find;
			}
		}

		int m = 0;
		m_materials = new Material[find];
		for (int i = 0; i < renderers.Length; ++i)
		{
			Material[] materials = renderers[i].materials;
			if (materials == null)
			{
				continue;
			}

			for (int j = 0; j < materials.Length; ++j)
			{
				if (!isSpecialMaterial(materials[j]))
				{
					continue;
				}
				// m never exceeds the count found in the first pass, because each pass skips the
				// same materials.
				m_materials[m] = materials[j];
				++m;
			}
		}
	}

	/// <summary>
	/// 今の子の新しく追加された見た目かどうか.
	/// </summary>
	private bool IsFirstLotModel()
	{
		// Only three listed MonsterId values use the special material handling; every other model
		// uses the base color paths.
		return 
			MonsterId == 20000310 ||
			MonsterId == 20000311 ||
			MonsterId == 20000312;
	}

	/// <summary>
	/// 特殊な形を使っているモデルのパラメータを設定する.
	/// </summary>
	private void UpdateSpecialMaterial() {
		// Other models skip the shader animation entirely.
		if(! IsFirstLotModel())
		{
			return;
		}

		float outline_size = 0f;
		float grow_bias = 0f;
		// In the dead state both values stay 0, so the shader receives a zero outline and zero rim
		// rate.
		if (this.StateContext.CurrentState is CharacterStateDead)
		{
			
		}
		else if (isLastSkill)
		{
			// growTimeDead advances only during the final skill and drives the fade factor.
			growTimeDead += Singleton<TimeManager>.I.DeltaTime3D;

			// 指定した時間になったら (1.5s) 消えるように設定.
			// ※今回は決め打ちで指定
			const float modelHideStartSec = 0.6f;
			const float modelHideEndSec = 1.5f;

			// 適当な計算式で消えるように調整.
			float delta = 1.0f;
			// Capping at 2.5 seconds keeps the counter bounded after the fade is over.
			if (growTimeDead > modelHideEndSec+1.0f)
			{
				growTimeDead = modelHideEndSec+1.0f;
			}
			if (modelHideStartSec < growTimeDead && growTimeDead < modelHideEndSec)
			{
				// Between 0.6 and 1.5 seconds delta ramps from 0 to 1. For example, at 1.05
				// seconds delta is 0.45 / 0.9 = 0.5, so both factors are 0.5. Up to 0.6 seconds
				// and from 1.5 seconds on, delta stays 1 and both factors are 0.
				float current = (growTimeDead - modelHideStartSec) / (modelHideEndSec - modelHideStartSec);
				delta = current;
			}
			else if (modelHideEndSec <= growTimeDead)
			{
				delta = 1.0f;
			}

			// 消えていくグラフは、コードで計算しているのでここで作る.
			// 消えて行くとちに値を作る。0.0で消える
			float value_f = Mathf.Lerp(1f, 0f, delta);
			// Both fade factors use the same curve, so outline and rim fade together.
			float value_e = Mathf.Lerp(1f, 0f, delta);

			// 生きていたときと同じ数式を利用して値を作成.
			growTime += Singleton<TimeManager>.I.DeltaTime3D * Mathf.PI * 2f;
			// growTime advances by 2π per second of 3D time, so rate_base swings between 0 and 1
			// once per second.
			float rate_base = 0.5f+0.5f*Mathf.Sin(growTime);

			// The pulsing outline and rim are multiplied by the fade factors. For example, with
			// rate_base 0.5 and factor 0.5, the outline is 0.003 × 0.5 = 0.0015.
			outline_size = Mathf.Lerp(0.001f, 0.005f, rate_base)*value_f;
			grow_bias = Mathf.Lerp(0.5f, 1.0f, rate_base)*value_e;
		}
		else
		{
			// The same one-second pulse as during the final skill, without fading. For example,
			// rate_base 0.5 gives outline 0.003 and rim rate 0.75.
			growTime += Singleton<TimeManager>.I.DeltaTime3D * Mathf.PI * 2f;
			float rate_base = 0.5f+0.5f*Mathf.Sin(growTime);
			outline_size = Mathf.Lerp(0.001f, 0.005f, rate_base);
			grow_bias = Mathf.Lerp(0.5f, 1.0f, rate_base);
		}
			
		SetSpecialShaderParams(outline_size, grow_bias);
	}

	/// <summary>
	/// 特殊形状のシェーダーの値を設定.
	/// </summary>
	private void SetSpecialShaderParams(float outline_size, float grow_bias)
	{
		// Material writes are skipped outside play mode and while no CameraManager exists.
		if (!Application.isPlaying)
		{
			return;
		}

		if (!Singleton<CameraManager>.IsValid())
		{
			return;
		}

		float max_outline_size = outline_size;
		// The display camera takes priority, with the root 3D camera as the fallback.
		Camera type = dispCamera;
		if (type == null)
		{
			type = Singleton<CameraManager>.I.root3D;
		}
		if (type != null)
		{
			// Scales the outline by field of view relative to 60 degrees. For example, 0.004 at a
			// field of view of 45 becomes 0.003.
			max_outline_size *= type.fieldOfView / 60f;
		}

		if (m_materials != null)
		{
			for (int i = 0; i < m_materials.Length; i++)
			{
				// Writes every collected material each frame; with an empty array nothing is set.
				m_materials[i].SetFloat("_Outline", max_outline_size);
				m_materials[i].SetFloat("_RimRate", grow_bias);
			}
		}
	}

	/// <summary>
	/// 特殊な指定のシェーダーを利用しているマテリアル.
	/// </summary>
	private bool isSpecialMaterial(Material material)
	{
		if (material == null)
		{
			return false;
		}
		
		// 見た目 20000310 の時に設定されているシェーダーかどうか
		if (material.name.Contains("mns_mat_20000310_chef"))
		{
			// Materials are matched by a substring of their name, so any name containing that text
			// counts as special.
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// 色の乗算を設定.
	/// </summary>
	/// <param name="color">指定の色.</param>
	public override void SetMulColor( Color color )
	{
		// On special models the multiply color is applied as the base add color, and the same
		// color is also set as _Color on the collected materials.
		if(! IsFirstLotModel())
		{
			base.SetMulColor(color);
			return;
		}

		// 特殊な形の場合は加算色として設定.
		base.SetAddColor(color);
		
		// 特殊な形なので、特殊な処理を追加で呼び出す.
		if (!Application.isPlaying)
		{
			return;
		}
		
		// 対象の色をセット.
		if (m_materials != null)
		{
			for (int i = 0; i < m_materials.Length; i++)
			{
				m_materials[i].SetColor("_Color", color);
			}
		}
	}
	/// <summary>
	/// 色の加算を設定.
	/// </summary>
	/// <param name="color">指定の色.</param>
	public override void SetAddColor( Color color )
	{
		// The base add color is always applied; the special models also receive the color as
		// _AddColor on the collected materials during play.
		base.SetAddColor(color);

		if(! IsFirstLotModel())
		{
			return;
		}
		
		// 特殊な形なので、特殊な処理を追加で呼び出す.
		if (!Application.isPlaying)
		{
			return;
		}
		
		if (m_materials != null)
		{
			for (int i = 0; i < m_materials.Length; i++)
			{
				m_materials[i].SetColor("_AddColor", color);
			}
		}
	}
}
