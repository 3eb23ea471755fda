//--------------------------------------------------------------------------------
// Monster_2140.cs
//--------------------------------------------------------------------------------
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 鏡面反射
/// </summary>
public class Monster_2140 : BossMonster
{
	/// <summary>
	/// コンストたち
	/// </summary>
	private const string ON_ORIGINAL_DEATH = "on_original_death";		// 本体が死んだ
	private const string ON_SHADOW_DEATH = "on_shadow_death";			// シャドウが死んだ
	private const string SOUL_POS_NAME = "eff_pos";						// 魂が入たっているポジション
	private const int EFFECT_SOUL_ID = 16550;							// 魂エフェクト
	private const int ATK_ENHANCE_NO = 7;								// 本体強化の攻撃No
	/// <summary>
	/// TrySwitchBody writes this parameter, and OnParameterChanged_this copies it into Hp on any
	/// instance that receives the change.
	/// </summary>
	private const string ParameterKey_SwitchingHP = "ParameterKey_SwitchingHP";	// シャドウからのHP引継ぎ

	/// <summary>
	/// privates
	/// </summary>
	private AttackTable.Data m_attackDataEnhanceParent;			// 本体の強化
	/// <summary>
	/// Only SetParentMonster sets this to true, so a Monster_2140 without a parent behaves as the
	/// original.
	/// </summary>
	private bool m_isShadow;									// シャドウかどうか
	private Monster_2140 m_parentMonster;						// 本体(自分がシャドウであるときのみ値が入る)
	/// <summary>
	/// SwitchBody clears this on the shadow being absorbed, so its death plays no effect or sound.
	/// </summary>
	private bool playDeathPerform = true;

	/// <summary>
	/// publics
	/// </summary>
	public bool PlayDeathPerform
	{
		private get
		{
			return this.playDeathPerform;
		}
		set
		{
			this.playDeathPerform = value;
		}
	}

	#region Function
	/// <summary>
	/// Start
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// パラメータを監視
		OnParameterChanged += OnParameterChanged_this;
	}

	/// <summary>
	/// デストラクタ
	/// </summary>
	protected override void OnDestroy()
	{
		// 変数通知を削除
		OnParameterChanged -= OnParameterChanged_this;

		base.OnDestroy();
	}

	/// <summary>
	/// 死亡演出：エフェクト
	/// </summary>
	protected override void DeadPlayEffect()
	{
		if (playDeathPerform)
		{
			base.DeadPlayEffect();
		}
	}

	/// <summary>
	/// 死亡演出：SE
	/// </summary>
	protected override void DeadPlaySE()
	{
		if (playDeathPerform)
		{
			base.DeadPlaySE();
		}
	}

	/// <summary>
	/// 死亡
	/// </summary>
	public override void Death()
	{
		// A shadow dies normally and then notifies the original. The original never dies here: it
		// is held at HP 1, its faint and dont-move statuses are ended, and it sends
		// ON_ORIGINAL_DEATH to its own handlers. The original only really dies through TrueDeath
		// or OnFallDown, which call base.Death directly.
		if (m_isShadow) 
		{
			base.Death();

			// 本体へイベント通知
			m_parentMonster.OnMessageTrriger(ON_SHADOW_DEATH);
		}
		else 
		{
			Hp = 1;
			RemoveStatusForSwitching();
			
			// 本体へイベント通知
			OnMessageTrriger(ON_ORIGINAL_DEATH);
		}
	}

	/// <summary>
	/// 落下死
	/// </summary>
	protected override void OnFallDown()
	{
		base.Death();

		// 本体の場合、シャドウにも落下死を通知する
		if( m_isShadow == false )
		{
			// 自分を含めて全部検索する
			List<Character> list	= FindAllShadow();
			foreach( Character shadow in list )
			{
				// Each shadow takes the shadow branch of Death, so each one also sends
				// ON_SHADOW_DEATH to the original.
				shadow.Death();
			}
		}
	}

	/// <summary>
	/// 回復
	/// </summary>
	public override void Heal( HealData healData )
	{
		// ソロ時に普通にゲームクリアしてしうので、HPが回復しないように
		if (CoopManager.IsSynchronize == true
			&& Singleton<CoopManager>.I.IsRoomOwner() == false)
		{
			// During a synchronized session, only the room owner applies heals; other clients
			// leave HP unchanged.
			return;
		}

		base.Heal(healData);
	}

	/// <summary>
	/// 本体切り替えのために、引継ぎ時のステータスを終了させる
	/// </summary>
	private void RemoveStatusForSwitching()
	{
		// 気絶を終了させる
		CharacterStatusSuperiorFaint faint = GetStatus( Refer.Status.SuperiorFaint ) as CharacterStatusSuperiorFaint;
		if( faint != null )
		{
			// The statuses are ended early through their own timeout handler rather than removed
			// outright.
			faint.OnTimeupStatus();
		}

		// 行動停止を終了
		CharacterStatusDontMove dontMove = GetStatus( Refer.Status.DontMove ) as CharacterStatusDontMove;
		if( dontMove != null )
		{
			dontMove.OnTimeupStatus();
		}
	}

	/// <summary>
	/// 親モンスターのセット
	/// </summary>
	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		base.SetParentMonster(parent, parentTransform);

		// 親がいるなら自分がシャドウであることを保存しておく
		m_parentMonster = parent as Monster_2140;
		m_isShadow = true;
		TargetRotate = myTransform.rotation;
		// The enhance skill is looked up once, when the object becomes a shadow, and EnhanceParent
		// later reads its hit data.
		int skill_id = GetEnemySkillId(ATK_ENHANCE_NO);
		m_attackDataEnhanceParent = AttackTable.Datas[skill_id];
		return true;
	}

	/// <summary>
	/// パラメータ変更通知
	/// </summary>
	private void OnParameterChanged_this(string key, object value)
	{
		switch (key)
		{
			case ParameterKey_SwitchingHP:
				{
					// HPを引き継ぐ
					int hp = (int)value;
					// HP is overwritten with the broadcast value and the HP slider is refreshed to
					// match.
					Hp = hp;
					SetHpSlider();
					break;
				}
		}
	}

	#endregion


	#region Release Method

	/// <summary>
	/// 本体を本当に死亡させる
	/// </summary>
	protected void TrueDeath()
	{
		// とぅるでっす。
		base.Death();
	}

	/// <summary>
	/// エフェクトを消す
	/// </summary>
	private void DestroyTargetEffect(int targetEffectId)
	{
		StopEffect((Monster.Effect)targetEffectId);
	}

	/// <summary>
	/// 本体の強化
	/// </summary>
	private void EnhanceParent()
	{
		// 自分が本体ならいらない
		if (m_isShadow == false)
		{
			// Only shadows enhance, because the original has no parent.
			return;
		}

		// 強化するやつ
		for (int i = 0; i < Util.Size(m_attackDataEnhanceParent.hitDatas); i++)
		{
			AttackTable.HitData hitData = m_attackDataEnhanceParent.hitDatas[i];

			// 回復
			if (hitData.effect == 10 && hitData.type == 1) 
			{
				// 本体の回復
				m_parentMonster.HealMaxHpRate(hitData.value / 100f);
				// Entries whose effect is 10 and type is 1 heal the original by value percent of
				// its max HP, so value 25 heals 0.25 of max HP. They are never sent as collisions.
				continue;
			}

			// ステータス
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, hitData, Vector3.zero, Vector3.zero, string.Empty, 1f);
			// Every other entry becomes a status-only box collision that hurts the original, so
			// only its status part applies.
			ac.attack.IsStatusOnly = true;

			// 本体と衝突
			m_parentMonster.BeHurt(null, ac);
		}
	}

	/// <summary>
	/// 本体にエフェクトだす
	/// </summary>
	private void CreateEffectToParent(int effectId)
	{
		if (m_parentMonster == null)
		{
			return;
		}

		// Plays a fixed effect on the original.
		m_parentMonster.PlayEffect( Monster.Effect.ArnoldEnhanceOriginal, null, Vector3.zero );
	}

	/// <summary>
	/// 少しの間本体をターゲットする
	/// </summary>
	private void TargetParent(float time)
	{
		StartCoroutine(TargetParent_impl(time));
	}

	/// <summary>
	/// 少しの間ターゲットするやつ
	/// </summary>
	private System.Collections.IEnumerator TargetParent_impl(float time)
	{
		// ターゲットを待避して、本体をターゲットする
		StageObject targetTemp = TargetObject;
		TargetObject = m_parentMonster;
		// Stopping targeting keeps the controller from replacing the forced target until the wait
		// ends.
		controller.isStopTargeting = true;
		LookupTarget();

		// 少しの間まち
		yield return new WaitForSeconds(time);

		// ターゲットを戻す
		TargetObject = targetTemp;
		controller.isStopTargeting = false;
	}

	/// <summary>
	/// 切り替えの準備をする
	/// スキルで本体からシャドウへ切り替えるためのエフェクトが本体から移動する先となるシャドウを本体が呼ぶ
	/// </summary>
	/// <param name="time">入れ替えにかかる時間</param>
	private void PrepareForSwitching(float time)
	{
		// 帰ってくるシャドウを見つける
		Monster_2140 superiorShadow = FindSuperiorShadow();

		// 帰ってくるシャドウがいないので、終了
		if( superiorShadow == null )
		{
			// With no shadow left, the original really dies.
			TrueDeath();
			return;
		}

		// HPが0では即死防止が発動するので、シャドウの、HPが0にならないように防ぐ
		superiorShadow.Hp = Mathf.Max( 1, superiorShadow.Hp );

		// ダメージを受けないように
		superiorShadow.SetNoDamage( time );
	}

	/// <summary>
	/// シャドウを入れ替える
	/// プレイヤーは気づけない
	/// </summary>
	/// <param name="time">入れ替えにかかる時間</param>
	/// <returns>シャドウがおらず、スキルが正常通り入れ替えに関する処理を行わなかったらfalse</returns>
	private bool TrySwitchBody(float time)
	{
		// シャドウが呼ぶので、本体はfalseで終了
		if( m_isShadow == true )
		{
			return false;
		}

		// HPが無ければ入れ替えない
		if( Hp <= 0 )
		{
			return false;
		}

		// 死守するための時間
		time = Mathf.Max( 0.01f, time );

		// 帰ってくるシャドウを呼ぶ
		Monster_2140 superiorShadow = FindSuperiorShadow();

		// 帰ってくるシャドウがいない、死亡時処理中
		if (superiorShadow == null || superiorShadow.IsDead()) 
		{
			TrueDeath();
			return false;
		}

		// 支度をさせる
		superiorShadow.Idle(false);
		// The chosen shadow is frozen: it goes idle, its AI stops thinking and its target is
		// cleared, so it stays in place while the soul travels to it.
		superiorShadow.controller.isStopThinking = true;
		superiorShadow.TargetObject = null;

		// スキルを行使中はダメージを受けないように(切り替え前の準備が終わっているかもしれないので、念のため)
		superiorShadow.SetNoDamage(time);

		// Hpは最強のシャドウのHP(死滅シャドウのHPをドロップシャドウへ受け渡すため)
		if (CoopManager.IsSynchronize == false
			|| Singleton<CoopManager>.I.IsRoomOwner() == true)
		{
			// Example: MaxHp 10000 and a shadow at 35% gives 3500, while a shadow at 0.001% gives
			// 0.1, which is raised to 1 so the original never switches in at HP 0. Synchronized
			// non-owners skip this and take their HP from the broadcast parameter.
			Hp = ( int )Mathf.Max( 1, MaxHp * superiorShadow.HpRate );
			SetParameterInt( ParameterKey_SwitchingHP, Hp );
		}

		// 入れ替え中はターゲットされないように
		HideHpBar();
		// The original cannot be targeted or caught while the soul moves; the completion callback
		// turns targeting and catching back on.
		IsTargetable = false;

		// 入れ替え中は掴まれないように
		IsEnableCage = false;
		superiorShadow.IsTargetable = false;

		// シャドウへ魂を移動
		StartCoroutine(MoveEffectTo(superiorShadow, time, () =>
		{
			// 入れ替え完了
			IsTargetable = true;
			IsEnableCage = true;
		}));
		return true;
	}

	/// <summary>
	/// 魂のエフェクトを移動させる
	/// プレイヤーからは見えないあたたもで移動させている
	/// </summary>
	private System.Collections.IEnumerator MoveEffectTo(Monster_2140 shadow, float time, System.Action onComplete)
	{
		// 魂のTransform
		Transform soul_pos = FindSoulTransform();

		// 魂の速度とbase_pos
		Vector3 speed = ( shadow.myTransform.position - soul_pos.position ) / time;
		// time is at least 0.01 from TrySwitchBody, so the division above is never by zero. For
		// example, 10 units over 2 seconds gives 5 units per second.
		Vector3 base_pos = soul_pos.position;

		// 本体としてのEnemyAIは自身では移動できないので、魂を動かすような演出にする
		while (time >= 0)
		{
			// The loop runs until time goes negative, so the soul keeps moving for one frame past
			// the requested time.
			time -= Time.deltaTime;

			Vector3 nextPos = soul_pos.position;
			nextPos += speed * Time.deltaTime;
			soul_pos.position = nextPos;

			yield return null;
		}
		// The soul goes back to its start point, because SwitchBody then moves the whole original
		// onto the shadow's spot.
		soul_pos.position = base_pos;
		SwitchBody(shadow);
		yield return new WaitForEndOfFrame();

		Util.SafeInvoke( onComplete );
	}

	/// <summary>
	/// 体を変える
	/// </summary>
	private void SwitchBody( Monster_2140 shadow )
	{
		// localPosition is copied, which matches world position only when both objects share a
		// parent.
		myTransform.localPosition = shadow.myTransform.localPosition;
		myTransform.rotation = shadow.myTransform.rotation;
		TargetRotate = shadow.myTransform.rotation;

		// ダメージ自体はこっち側でほとんど行われているので、Deathエフェクトは出さない
		// 本来、控えのシャドウを倒して交代する演出だったらしい
		// ->クライアント・実体化したシャドウユニットが見えてタゲれて倒せるので不自然
		shadow.PlayDeathPerform = false;

		// The shadow is hidden first and then dies through its own Death override, so it sends
		// ON_SHADOW_DEATH to the original without a death effect or sound.
		shadow.gameObject.SetActive( false );
		shadow.Death();
		// Destroy on a component removes only the Monster_2140 component; the shadow's GameObject
		// stays, inactive.
		Destroy(shadow);
		shadow = null;
	}

	/// <summary>
	/// 魂を持つTransformを取得
	/// </summary>
	private Transform FindSoulTransform()
	{
		return this.SearchTransform( SOUL_POS_NAME, false );
	}

	/// <summary>
	/// Hpが最大のシャドウを探して返す
	/// </summary>
	private Monster_2140 FindSuperiorShadow()
	{
		Character superiorChara = null;
		List<Character> shadowList = FindAllShadow();

		// Takes the first non-null shadow, then switches only to a strictly higher HP, so ties
		// keep the earlier entry: HP 300, 500, 500 selects the second.
		for( int i = 0; i < Util.Size( shadowList ); ++i )
		{
			if (shadowList[i] != null)
			{
				if (superiorChara == null)
				{
					superiorChara = shadowList[i];
					continue;
				}

				// HPが高い方を優先
				if (superiorChara.Hp < shadowList[i].Hp) 
				{
					superiorChara = shadowList[i];
					continue;
				}
			}
		}

		// 鏡面反射にキャストして返す
		return superiorChara as Monster_2140;
	}

	/// <summary>
	/// 本体の場合、シャドウを全部返す
	/// </summary>
	private List<Character> FindAllShadow()
	{
		if( m_isShadow )
		{
			// A shadow has no shadow list, so callers get null.
			return null;
		}

		// シャドウを出現させるSpawnPointは0番
		PopEnemyParam param = GetPopEnemyParam( 0 );
		if( null == param ){ return null; }

		// The shadows are whatever spawn point 0's pop parameter has spawned.
		return param.GetPopEnemy();
	}
	#endregion
}
