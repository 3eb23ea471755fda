/*
 * Boss body whose motions switch between standard and fighting-style entries, according to an
 * integer parameter read on each call. When its AI type is QTE, Start rebuilds the behaviours with
 * a single QTE behaviour. ConsumedHP deals this monster absolute damage equal to a percentage of
 * its max HP.
 */
using System;
using UnityEngine;

/// <summary>
/// クジャタ（体のみ）用Monsterクラス.
/// </summary>
public class Monster_2096 : BossMonster
{
	#region Constants
	/// <summary>
	/// 戦闘態様変更要求に使用するキー.
	/// </summary>
	const string KEY_FIGHT_STYLE = "key_fight_style";
	#endregion
	
	#region Enumerations
	/// <summary>
	/// 振る舞いの種類.
	/// </summary>
	private enum AIType
	{
		/// <summary>
		/// 通常の動作を行う.
		/// </summary>
		Normal	= 0,

		/// <summary>
		/// 戦闘状態で動作を行う.
		/// </summary>
		Fighting,

		/// <summary>
		/// QTEを行う.
		/// </summary>
		QTE,
	}
	
	/// <summary>
	/// 戦闘状態時のモーション番号.
	/// </summary>
	private enum FigtingMotionId
	{
		/// <summary>
		/// 待機モーション.
		/// </summary>
		Idle = 10,

		/// <summary>
		/// 歩行モーション.
		/// </summary>
		Walk,

		/// <summary>
		/// 被ダメージモーション.
		/// </summary>
		Damage,
	}
	
	/// <summary>
	/// ギミックの状態.
	/// </summary>
	private enum Style
	{
		/// <summary>
		/// 通常状態.
		/// </summary>
		Default = 0,

		/// <summary>
		/// 戦闘状態.
		/// </summary>
		Fighting,
	}
	#endregion
	
	#region Public Method
	#region MonoBehaviour Method
	protected override void Start()
	{
		base.Start();

		// 振る舞いの種類でコンポーネントをセットする
		if (this.MonsterAi == (int)AIType.QTE)
		{
			// Only the QTE type (value 2) sets up behaviours here.
			this.SetupBehaviour();
		}
	}
	#endregion
	
	/// <summary>
	/// ビヘイビアをセットアップする.
	/// </summary>
	public override void SetupBehaviour()
	{
		// Clears the existing behaviours, so the QTE behaviour is the only one added here.
		this.behaviours.Clear();
		this.behaviourQTE = this.CreateBehaviour(MonsterBehaviour.BehaviourType.QTE) as MonsterBehaviourQTE;
	}
	#endregion
	
	#region Protected Override Method
	//——————————————————————————————————————————————————————————————————
	protected override void SetupShadow()
	{
		if (shadows.Count == 0)
		{
			string[] shadowBoneName = {
				"Root"
			};
			this.SearchShadows( shadowBoneName, this.myTransform, ref shadows);
		}
		// Calls the overload that takes arguments, not this override, so there is no recursion.
		this.SetupShadow(1.5f, false, false);
	}

	/// <summary>
	/// 待機モーションを再生する.
	/// </summary>
	public override void PlayMotionIdle()
	{	//At第二モード時に使用する IDLE_02
		// Fighting style uses motion index 10; otherwise the standard idle entry is used.
		int motionListIndex = IsFightingStyle()? (int)FigtingMotionId.Idle: (int)eMotionListName.TriggerAIIdle;
		this.currentAnimationName = this.GetMotionName(motionListIndex);
		Motion.CrossFade(this.animation, this.currentAnimationName, -1.0f);
	}
	
	/// <summary>
	/// 移動モーションを再生する.
	/// </summary>
	public override void PlayMotionWalk()
	{
		// Fighting style uses index 11; otherwise the idle-stun entry is used, which serves as the
		// walk motion here.
		int motionListIndex = IsFightingStyle()? (int)FigtingMotionId.Walk: (int)eMotionListName.TriggerAIIdleStun;
		this.currentAnimationName = this.GetMotionName(motionListIndex);
		Motion.CrossFade(this.animation, this.currentAnimationName, -1.0f);
	}
	
	/// <summary>
	/// 移動モーションを再生する.
	/// </summary>
	public override void PlayMotionRun()
	{
		// Running plays the same walk motion.
		this.PlayMotionWalk();
	}

	/// <summary>
	/// ダメージモーションを再生する.
	/// </summary>
	public override void PlayMotionDamage()
	{
		// Fighting style uses index 12; otherwise the walk entry is used, which serves as the
		// damage motion here.
		int motionListIndex = IsFightingStyle()? (int)FigtingMotionId.Damage: (int)eMotionListName.TriggerAIWalk;
		this.currentAnimationName = this.GetMotionName(motionListIndex);
		Motion.CrossFade(this.animation, this.currentAnimationName, -1.0f);
	}
	#endregion

	/// <summary>
	/// 戦闘状態にあるかどうか.
	/// </summary>
	/// <returns>戦闘状態ならtrue.そうでないならfalse.</returns>
	private bool IsFightingStyle()
	{
		int style = this.GetParameter<int>(KEY_FIGHT_STYLE);
		// Only the value 1 counts as fighting; any other value, including 0, plays the standard
		// motions.
		return style == (int)Style.Fighting;
	}
	
	#region Skill Action
	/// <summary>
	/// HPを消費する.
	/// </summary>
	/// <param name="val">消費するHPの割合.</param>
	private void ConsumedHP( float val)
	{
		// val is a percentage. With val 25 and MaxHp 8000, the ratio is 0.25 and the damage is
		// 2000, marked absolute, with no element damage and no hit sound.
		float ratio = val / 100.0f;
		int hp = Util.Ftoi(this.MaxHp * ratio);
		DamageData damageData = new DamageData();
		damageData.DamageValue = hp;
		damageData.ElementDamageValue = 0;
		damageData.IsAbsoluteDamage = true;
		damageData.HitSE = SoundManager.SE.None;
		damageData.FontColorType = DamageFontBase.ColorType.ToEnemy;
		
		this.Damage(damageData);
	}
	#endregion
}
