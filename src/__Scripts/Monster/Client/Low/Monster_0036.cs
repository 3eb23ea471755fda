/*
 * Lets this monster pose as an item. actionMode is 0 while mimicking, 1 when it breaks cover to
 * attack, and 2 at the end, and it is copied into the AI's "ActionMode" parameter. While mimicking
 * it uses the cut shader, cannot be targeted, plays motion 5, isn't pushed, and AI finders treat
 * it as mimicry. It ends the disguise when another enemy-side character nearby takes damage.
 * OnPreModeChange switches to the toon shader and makes it targetable when it leaves mimicry, and
 * OnModeChange chains the attack mode straight into the end mode.
 */
using UnityEngine;
using System.Collections.Generic;
using AISystem;

/// <summary>
/// 擬態中（アイテム）VH
/// </summary>
public class Monster_0036 : LowMonster
{
	/// <summary>
	/// モード種別（擬態）
	/// </summary>
	public const int MODE_TYPE_MIMICRY = 0;
	/// <summary>
	///  モード種別（擬態解除）
	/// </summary>
	public const int MODE_TYPE_MIMICRY_ATTACK = 1;
	/// <summary>
	/// モード種別（死）
	/// </summary>
	public const int MODE_TYPE_MIMICRY_END = 2;
	/// <summary>
	/// Radius in world units; a damaged ally strictly closer than this ends the disguise.
	/// </summary>
	public const float FRIEND_DISTANCE		= 10.0f;

	/// <summary>
	/// Starts at 0, which is MODE_TYPE_MIMICRY.
	/// </summary>
	private int actionMode;
	private AIRuntimeController aiRuntimeController;
	private IntParameter actionModeParameter	= null;
	

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		// Called after base.Start; while actionMode is 0, GetDefaultShader returns the cut shader.
		SetupDefaultShader();

		EnemyAIController aiController = controller as EnemyAIController;
		if(null != aiController)
		{
			aiRuntimeController = aiController.aiRuntimeController;
			
			if(null != aiRuntimeController)
			{
				actionModeParameter = aiRuntimeController.controller.GetParameter("ActionMode") as IntParameter;
				
				if(null != actionModeParameter)
				{
					actionModeParameter.Value = this.actionMode;
				}
			}
		}

		//最初はアイドル状態
		PlayMotionIdle();
	}

	protected override void Update()
	{
		base.Update();

		if(null == aiRuntimeController)
		{
			EnemyAIController aiController = controller as EnemyAIController;
			if(null != aiController)
			{
				aiRuntimeController = aiController.aiRuntimeController;
				
				if(null != aiRuntimeController)
				{
					actionModeParameter = aiRuntimeController.controller.GetParameter("ActionMode") as IntParameter;
					
					if(null != actionModeParameter)
					{
						actionModeParameter.Value = this.actionMode;
					}
					SetShowRender(true);
					SetHitMode(true);
					Idle(false);
				}
			}
		}

		if(MODE_TYPE_MIMICRY == actionMode)
		{
			List<Character> enemys = Singleton<CharacterManager>.I.GetEnemies(false);
			// The loop doesn't break, so each damaged ally in range calls ModeChange again in the
			// same frame.
			foreach(Character c in enemys)
			{
				if(c == this) continue;
				if(c.isDamage)
				{
					float dist = (c.myTransform.position - myTransform.position).magnitude;
					if(FRIEND_DISTANCE > dist)
					{
						ModeChange(MODE_TYPE_MIMICRY_END);
					}
				}
			}
		}
	}

	public override Shader GetDefaultShader ()
	{
		if(0 == actionMode)
		{
			return Singleton<CharacterManager>.I.stageObjectCutShader;
		}
		return base.GetDefaultShader ();
	}

	//トゥーンシェーダーへ切り替え
	private void SetToonShader()
	{
		foreach(Renderer r in toonRenderers)
		{
			if(null == r) continue;
			r.material.shader = Singleton<CharacterManager>.I.outlineShader;
			InitToonMaterial(r.material);
		}
		isUpdateOutline = true;
	}

	public override void Death ()
	{
		actionMode = MODE_TYPE_MIMICRY_END;
		// Death sets the end mode and toon shader directly, without going through a mode-change
		// state.
		SetToonShader();
		base.Death ();
	}
	//待機
	public override void PlayMotionIdle()
	{
		if(0 == actionMode)
		{
			IsTargetable = false;
			currentAnimationName = GetMotionName( 5 );
			Motion.Play( animation, currentAnimationName );
		}
		else
			base.PlayMotionIdle();
	}
	//気絶
	public override void PlayMotionIdleStun ()
	{
		if(0 == actionMode)
		{
			PlayMotionIdle();
		}
		else
			base.PlayMotionIdleStun();
	}
	//移動アニメーション（歩行）
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	//モードを変更する
	public void ModeChange(int mode)
	{
		var state = new MonsterStateModeChange(this);

		switch(mode)
		{
		case MODE_TYPE_MIMICRY_ATTACK:
			// The attack mode is set up with enemy skill 0, and the end mode with action name 6.
			state.Setup(mode, GetEnemySkillId(0), 0.0f );
			break;
		case MODE_TYPE_MIMICRY_END://死
			state.Setup(mode, GetActionName(6), 0.0f );
			break;
		}
		
		StateContext.SetState(state, true);
	}

	//モードチェンジ開始
	public override void OnPreModeChange (int id)
	{
		bool change = false;
		// The switch to toon shader and targetable runs only when leaving mimicry for a different
		// mode.
		if(MODE_TYPE_MIMICRY == this.actionMode && this.actionMode != id)
		{
			change = true;
		}
		this.actionMode = id;
		if(null != actionModeParameter)
		{
			actionModeParameter.Value = this.actionMode;
		}
		
		if(change)
		{
			SetToonShader();
			IsTargetable = true;
		}
	}

	//モードチェンジ終了
	public override void OnModeChange (int id)
	{
		if(MODE_TYPE_MIMICRY_ATTACK == id)
		{
			// The attack mode is never left in place; its end starts the end mode at once.
			ModeChange(MODE_TYPE_MIMICRY_END);
		}
	}

	//擬態アイテムか？
	public override bool IsMimicry(Character finder)
	{
		//発見者がいなければ通る
		if(null == finder) return false;
				
		if(null == finder.controller) return false;
		
		// Player-controlled finders never treat it as mimicry; AI finders do only while the mode
		// is 0, and otherwise the base rule applies.
		if(null != finder.controller as UserController)
		{//プレイヤーなら見つからない
			return false;
		}

		//モードによって判定
		if(MODE_TYPE_MIMICRY == this.actionMode)
		{
			return true;
		}

		return base.IsMimicry(finder);
	}

	//ミニマップへ反映するか？
	public override bool IsDisplayMinimap()
	{
		return true;
	}
	//敵の押し合いは反映しない
	public override bool IsEnablePush()
	{
		if(MODE_TYPE_MIMICRY == this.actionMode) return false;
		
		return base.IsEnablePush();
	}

	/// <summary>
	/// Empty on purpose, so the exclamation mark is never shown.
	/// </summary>
	public override void ShowExplamationMark ()
	{
		//!マークを表示しない
	}
}
