/*
 * Baum monster behaviour driven by three per-frame updates: a rolling-tackle timer, a stealth fade
 * and a catch check. Two boolean parameters of the enemy AI controller, IsRollingTackled and
 * IsStealth, are shared with the AI. A raised tackle flag is timed here and resolved into a tackle
 * action, and the stealth flag is written when a mode change enters or leaves stealth. Stealth
 * runs through MonsterStateModeChange with mode 1 to enter and mode 0 to leave, and damage, skills
 * and death all end it. StartCatch sets up a catch point and radius, UpdateCatch grabs a
 * character, and CatchDamage hits and throws back whoever is held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AISystem;

/// <summary><see cref="Monster_0005"/>
/// バウム
/// </summary>
public class Monster_0005 : LowMonster
{
	/// <summary>
	/// The longest time, in seconds, that the monster stays with the tackle flag raised before the
	/// tackle action is forced.
	/// </summary>
	private const float TackleTime = 1.5f;

	private Material stealthMat;
	/// <summary>
	/// Stealth opacity, where 1 is fully visible and 0 fully hidden; it fades at 0.5 per second
	/// when hiding and returns at 3 per second.
	/// </summary>
	private float stealthAlpha = 1f;
	private bool isStealth;
	private BoolParameter isStealthParameter;
	private BoolParameter isRollingTackledParameter;
	private float tackleTimer = 0f;
	/// <summary>
	/// Catch reach in world units; zero or less turns the catch check off.
	/// </summary>
	private float catcherRadius;
	private string m_targetTransformName; // キャッチ対象トランスフォーム名

	/// <summary><see cref="Monster_0005.Awake"/>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary><see cref="Monster_0005.Start"/>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		var target = myTransform.FindChild("body");
		// This material instance is the one whose shader and outline colour the stealth code
		// switches.
		stealthMat = target.renderer.material;

		var enemyController = controller as EnemyAIController;

		if (null != enemyController)
		{
			if (null != enemyController.aiRuntimeController)
			{
				// Either parameter may be missing, so each is used only after a null check. Here
				// the tackle flag is cleared and the stealth flag is set to match isStealth.
				isRollingTackledParameter = enemyController.aiRuntimeController.controller.GetParameter("IsRollingTackled") as BoolParameter;
				if (null != isRollingTackledParameter)
				{
					isRollingTackledParameter.Value = false;
				}

				// ステルス情報初期化
				isStealthParameter = enemyController.aiRuntimeController.controller.GetParameter( "IsStealth" ) as BoolParameter;
				if (null != isStealthParameter)
				{
					isStealthParameter.Value = isStealth;
				}
			}
		}
	}

	/// <summary><see cref="Monster_0005.Update"/>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// 初期化
		var enemyController = controller as EnemyAIController;
		if ( null != enemyController
		    && null != enemyController.aiRuntimeController)
		{
			// Parameters not found at Start are looked up again each frame. The frame they are
			// first found also resets the tackle timer, turns hit mode on, releases any caught
			// characters and idles the monster.
			if( null == isRollingTackledParameter )
			{
				isRollingTackledParameter = enemyController.aiRuntimeController.controller.GetParameter("IsRollingTackled") as BoolParameter;
				if (null != isRollingTackledParameter)
				{
					isRollingTackledParameter.Value = false;
				}
				
				// ステルス情報初期化
				isStealthParameter = enemyController.aiRuntimeController.controller.GetParameter( "IsStealth" ) as BoolParameter;
				if (null != isStealthParameter)
				{
					isStealthParameter.Value = isStealth;
				}

			tackleTimer = 0f;

			// 初回はヒットモードを使用して欲しくないので、強制前提を出す
			SetHitMode( true );

			// 初回は捕食中を強制終了する
			ReleaseAllCatchCharacter( false );


			// 初回はブレイク中を強制終了する
			this.Idle( false );

			}
		}

		//タックル中更新
		UpdateRolling();

		//ステルス
		UpdateStealth();

		// キャッチ攻撃
		UpdateCatch();
	}

	/// <summary><see cref="Monster_0005.UpdateRolling"/>
	/// Updates the rolling.
	/// </summary>
	private void UpdateRolling()
	{
		//頭をさげているモーションのキャンセル
		if (null != this.StateContext && null != this.StateContext.CurrentState && this.StateContext.CurrentState.GetID() != (int)Character.StateID.Idle) {
			if ( null != isRollingTackledParameter && isRollingTackledParameter.Value ) {
				isRollingTackledParameter.Value = false;
			}
			return ;
		}
		if (null == isRollingTackledParameter) {
			return ;
		}

		if (!isRollingTackledParameter.Value)
		{
			return;
		}

		if (tackleTimer >= TackleTime)
		{
			return;
		}

		tackleTimer += Singleton<TimeManager>.I.DeltaTime3D;

		bool endTackle = false;
		if (tackleTimer >= TackleTime)
		{
			endTackle = true;
		}
		else if (null != TargetObject)
		{
			// The tackle resolves after 1.5 seconds, or earlier once the target is within 0.7
			// units (squared distance below 0.49).
			if( (TargetObject.myTransform.position - myTransform.position).sqrMagnitude  < (new Vector2( 0.7f, 0 )).sqrMagnitude ) 
			{

				endTackle = true;
			}
		}

		if (endTackle)
		{
			// The timer and flag reset together, so the next raised flag starts a fresh count.
			tackleTimer = 0f;
			isRollingTackledParameter.Value = false;

			if ( IsAlive() )
			{
				CharacterStateAction action = new CharacterStateAction(this);
				action.SetupSkillPath("act_10005101" , Character.ActingActionMode.Normal , null);
				// タックル開始
				StateContext.SetState(action);
			}
		}
	}

	/// <summary><see cref="Monster_0005.UpdateStealth"/>
	/// Updates the stealth.
	/// </summary>
	private void UpdateStealth()
	{
		// ステルス実行用.
		if (isStealth)
		{
			if (0 < stealthAlpha)
			{
				// Using 3D delta time, hiding from full opacity takes 2 seconds, while showing
				// again takes about a third of a second.
				stealthAlpha -= 0.5f * Singleton<TimeManager>.I.DeltaTime3D;
			}
			else
			{
				stealthAlpha = 0;
			}
		}
		else
		{
			if (1 > stealthAlpha)
			{
				stealthAlpha += 3f * Singleton<TimeManager>.I.DeltaTime3D;
				if (1 <= stealthAlpha)
				{
					// The outline shader returns only once opacity reaches 1; until then the
					// stealth shader stays on so the fade-in can be seen.
					stealthMat.shader = Singleton<CharacterManager>.I.outlineShader;
					stealthAlpha = 1;
				}
			}
		}

		// Alpha is applied only while the stealth shader is on. The outline keeps at least 0.2
		// alpha, so a hidden Baum still shows a faint outline.
		if (stealthMat.shader == Singleton<CharacterManager>.I.stealthShader)
		{
			Color color = StatusColor;
			color.a = stealthAlpha;
			StatusColor = color;

			color = stealthMat.GetColor("_OutlineColor");
			color.a = Math.Max(0.2f, stealthAlpha);
			stealthMat.SetColor("_OutlineColor", color);
		}
	}

	/// <summary><see cref="Monster_0005.UpdateCatch"/>
	/// Updates the catch.
	/// </summary>
	private void UpdateCatch()
	{
		// The catch check runs only while a catch transform and a positive radius are set, and
		// stops while any character is held.
		if (null == CatchTransform || 0 >= catcherRadius) {
			return;
		}

		Character [] characters = GetCatchCharacters();
		if (null != characters && 0 < characters.Length) {
			return;
		}

		Vector3 atackPos = Vector3.zero;
		// Mouth_pos catches at the transform itself; any other transform catches at the midpoint
		// between that transform and the monster's root.
		if( m_targetTransformName == "Mouth_pos")
		{
			atackPos = CatchTransform.position;
		}
		else
		{
			atackPos = ( this.myTransform.position + CatchTransform.position ) / 2.0f;
		}

		List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (var character in friends) {
			// Only original or standalone characters are tested, and those for which IsPredation
			// is true are skipped. The first successful catch ends the loop, so at most one
			// character is caught per frame.
			if (!character.IsOriginal && !character.IsStandalone) {
				continue;
			}
			//キャッチ判定足場も考慮する
			if (character.IsPredation()) {
				continue;
			}

			// Squared distances are compared; with a radius of 2, a character is caught when its
			// centre is closer than 2 units.
			if ((character.GetCenterPosition() - atackPos).sqrMagnitude < catcherRadius * catcherRadius) {
				if (CatchCharacter(character)) {
					break;
				}
			}
		}
	}

	/// <summary><see cref="Monster_0005.SetupDefaultShader"/>
	/// デフォルトシェーダーを設定する.
	/// </summary>
	public override void SetupDefaultShader()
	{
		// While stealthed, the base shader setup is skipped so it does not replace the stealth
		// shader.
		if (!isStealth) {
			base.SetupDefaultShader();
		}
	}

	/// <summary><see cref="Monster_0005.OnDamageReaction"/>
	/// An approach received damage
	/// </summary>
	protected override void OnDamageReaction(DamageData damage)
	{
		// ステルス解除
		if (isStealth) {
			// Being hit or using a skill while hidden starts the leave-stealth mode change, then
			// idles, before the base handling runs.
			Stealth (false);
			Idle (false);
		}
		
		base.OnDamageReaction( damage);
	}
	
	/// <summary><see cref="Monster_0005.Skill"/>
	/// Skill the specified skillId.
	/// </summary>
	public override CharacterStateAction Skill(int skillId)
	{
		// ステルス解除
		if (isStealth) {
			Stealth (false);
			Idle (false);
		}
		
		return base.Skill( skillId );
	}

	/// <summary><see cref="Monster_0005.Stealth"/>
	/// Stealth the specified on.
	/// </summary>
	public void Stealth(bool on)
	{
		// Without a body material, stealth can be neither turned on nor turned off.
		if (null == stealthMat) {
			return;
		}

		if (on)
		{
			// Repeated calls with the same value do nothing, so no duplicate mode change is set.
			if (isStealth)
			{
				return;
			}
			
			//ステルスを開始する.
			isStealth = true;
			//ステルスモードに変更する.
			MonsterStateModeChange state = new MonsterStateModeChange(this);
			// Mode 1 with the act_10005005 action enters stealth. Mode 0 with no action leaves it
			// and is finished by OnModeChange.
			state.Setup(1 , "act_10005005" , 0);
			this.StateContext.SetState(state);
			
		}
		else
		{
			if (!isStealth)
			{
				return;
			}
			
			isStealth = false;
			//ステルスモードの終了する.
			MonsterStateModeChange state = new MonsterStateModeChange(this);
			state.Setup(0 , string.Empty , 0);
			this.StateContext.SetState(state);
		}
	}

	/// <summary><see cref="Monster_0005.OnPreModeChange"/>
	/// Raises the chenge pre mode event.
	/// </summary>
	public override void OnPreModeChange(int id)
	{
		if ( id == 1 ) 
		{
			// Swapping in the stealth shader lets UpdateStealth start the fade, and the monster
			// cannot be targeted while hidden.
			stealthMat.shader = Singleton<CharacterManager>.I.stealthShader;
			isStealth = true;
			this.IsTargetable = false;

			//ステルスになった場合
			if( null != isStealthParameter )
			{
				isStealthParameter.Value = isStealth;
			}
		}
	}
	
	/// <summary><see cref="Monster_0005.OnModeChange"/>
	/// Raises the chenge mode event.
	/// </summary>
	public override void OnModeChange(int id)
	{
		if ( id == 0 ) 
		{
			isStealth = false;
			this.IsTargetable = true;
			
			//ステルスじゃなくなった場合
			if( null != isStealthParameter )
			{
				isStealthParameter.Value = isStealth;
			}
		}
	}

	/// <summary><see cref="Monster_0005.Death"/>
	/// Raises the death event.
	/// </summary>
	public override void Death(int skillId, StageObject attacker)
	{
		// ステルス解除
		Stealth(false);

		// Stealth is ended before the base death runs.
		base.Death(skillId, attacker);
	}

	#region CATCH
	/// キャッチ攻撃発動.
	///
	///  <remarks>
	/// 	引数１　Transform名
	/// 	引数２　捕捉範囲(Scaleに値かける)
	///  </remarks>
	public void StartCatch( object[] args )
	{
		// args[0] must be a string transform name and args[1] a float range; any other type throws
		// on the cast.
		m_targetTransformName = (string)args[0];
		// 範囲を変える
		float range = (float)args[1];

		// 捕食中フラグクリア
		this.ReleaseAllCatchCharacter( false );

		// Held characters are released before the lookup. If the transform is not found, the
		// method returns with the catch transform and radius unchanged.
		Transform target = SearchTransform( m_targetTransformName , false );
		// On success the radius is the enemy scale times the range; for example, scale 1.2 and
		// range 2 give 2.4.
		if (null == target) {
			return;
		}

		// トランスフォーム取得
		this.SetCatchTransform( target );
		// 捕捉範囲
		catcherRadius = stageEnemyData.param.scale * range ;
	}

	/// キャッチ攻撃停止.
	public void EndCatch( )
	{
		// 範囲を０にする
		catcherRadius = 0f;
	}

	/// <summary> キャッチ攻撃ダメージ発動
	/// </summary>
	public void CatchDamage( int attackId )
	{
		// One attack collision is built and applied to every held character. Each is hit at its
		// weak point, pushed horizontally away with a strength of 4, and then released.
		AttackCollision atk = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
		Character[] characters = GetCatchCharacters();
		foreach (var character in characters) {
			character.BeHurt( character.GetWeakPointTransform( this ) .gameObject , atk );

			// 後ろに飛ばす.
			Vector3 dir = character.myTransform.position - myTransform.position;
			dir.y = 0;
			dir.Normalize();
			character.DamageBlast(dir * 4);
		}

		// 捕食開放
		this.ReleaseAllCatchCharacter( true );
	}
	#endregion

	/// <summary>
	/// Raises the catch character event.
	/// </summary>
	/// <param name="target">Target.</param>
	protected override void OnCatchCharacter(Character target)
	{
		base.OnCatchCharacter(target);

		// The caught character is hidden by shrinking its scale to zero.
		target.myTransform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Raises the action end event.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd( skill );
		
		// Hit mode is turned back on after each action ends.
		SetHitMode( true );
	}
}
