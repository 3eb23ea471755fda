/*
 * Defines a blade part attached to the tank boss, linked to it through SetParentMonster, which
 * hooks its OnDead event to the parent's OnDeadPopedEnemy countdown. With AI type 1, the blade is
 * invulnerable and untargetable and ignores trigger contacts. Each frame, when it is the original
 * or standalone copy and no action is running, it casts the skill at index 1. With other AI types,
 * a trigger contact from another attack collision hurts it. Any other contact with a living, idle
 * character of another team casts the skill at index 0, provided the parent is alive.
 */
using UnityEngine;

/// <summary>
/// M_2127 ブレードタンク武器
/// </summary>
public class Monster_2127 : PartsMonster
{
	/// <summary>武器の本体とみなすジョイントを探索するための名前</summary>
	private static readonly string CENTER_ROOT_NAME = "Blade";
	/// <summary>行動タイプ：移動タイプの際の値</summary>
	private static readonly int MOVE_AI_TYPE = 1;

	/// <summary>武器の本体とみなすジョイント</summary>
	private Transform m_bladeTransform;
	/// <summary>ヒットチェック管理用のアタックコリジョン</summary>
	private AttackCollision m_attackCollision;
	/// <summary>trueなら移動タイプ</summary>
	private bool m_isMoveType;

	/// <summary>
	/// AIを持つかどうか
	/// </summary>
	/// <returns>trueなら持つ</returns>
	public override bool HasAI()
	{
		return true;
	}

	/// <summary>
	/// 向く判定をするか？（常に向かない）
	/// </summary>
	protected override bool IsEnableRotate()
	{
		return false;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// sizeType is set to Large right after base Awake, before Start runs.
		sizeType = SizeType.Large;
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// The minimap mark is removed only when a StageManager exists.
		if( Singleton<StageManager>.IsValid() )
		{
			MonsterUtility.RemoveMiniMapEnemyMark( this );
		}

		// Unlike the tank, this part reads its AI type after base.Start.
		m_isMoveType = ( MonsterAi == MOVE_AI_TYPE );

		if ( m_isMoveType )
		{
			IsNoDamage = true;
			IsTargetable = false;
		}

		// 武器の本体とみなすジョイントを取得する
		m_bladeTransform = SearchTransform( CENTER_ROOT_NAME );
	}

	protected override void Update()
	{
		base.Update();

		// 移動タイプの更新
		UpdateMove();
	}

	/// <summary>
	/// 移動タイプの更新
	/// </summary>
	private void UpdateMove()
	{
		if( !m_isMoveType )
		{
			return;
		}

		if( !Singleton<StageManager>.I.IsPlaying() )
		{
			return;
		}

		if ( IsDead() )
		{
			return;
		}

		// Copies that are neither original nor standalone never cast the skill themselves.
		if ( !IsOriginal && !IsStandalone )
		{
			return;
		}

		// Waiting for the current action to finish keeps the skill from being requested again
		// while it is already acting.
		if ( IsActingAction() )
		{
			return;
		}

		// 回転スキル
		Skill( GetEnemySkillId( 1 ) );
	}

	/// <summary>
	/// アイドルモーション再生
	/// </summary>
	public override void PlayMotionIdle()
	{
		// Plays motion 0 with a crossfade and records its name as the current animation.
		currentAnimationName = GetMotionName( 0 );
		Motion.CrossFade( animation, currentAnimationName );
	}

	/// <summary>
	/// 衝突した際に衝突したコリジョン側で呼ばれるメソッド
	/// </summary>
	private void OnTriggerEnter( Collider col )
	{
		// Move-type blades skip all contact handling, both taking hits and attacking.
		if ( m_isMoveType || col == null ) return;

		AttackCollision attackCollision = col.gameObject.GetComponent<AttackCollision>();

		if ( attackCollision != null )
		{
			// The last attack collision is remembered, so the same collision entering twice in a
			// row hurts only once, and collisions whose attacker is this blade are ignored. Any
			// different collision replaces the stored one.
			if ( attackCollision.Attacker != this && attackCollision != m_attackCollision )
			{
				m_attackCollision = attackCollision;
				BeHurt( this.gameObject, col );
			}
		}
		else
		{
			// Any collider without an AttackCollision is treated as a possible attack target.
			Attack( col );
		}
	}

	/// <summary>
	/// 衝突している際に衝突したコリジョン側で呼ばれるメソッド
	/// </summary>
	private void OnTriggerStay( Collider col )
	{
		if ( m_isMoveType ) return;
		// Stay only attacks and never hurts, so damage to the blade is taken on enter alone.
		Attack( col );
	}

	/// <summary>
	/// ダメージを受けた時の処理ではなく始めから与えたダメージを検出する
	/// </summary>
	/// <param name="col">Col.</param>
	private void Attack( Collider col )
	{
		// シーンが有効かどうか
		if( !Singleton<StageManager>.IsValid() || !Singleton<StageManager>.I.IsPlaying() )
		{
			return;
		}

		if ( !IsOriginal && !IsStandalone ) { return; }
		if ( IsActingAction() ) return;

		// 親がいないか死んでしまっている場合はヒットさせない
		if ( parentMonster == null || parentMonster.IsDead() ) { return; }

		Character chara = col.gameObject.GetComponent<Character>();

		// チームがあっていない場合はヒットさせない
		if ( chara == null || chara.IsDead() || chara.IsActingAction() || chara.TeamID == TeamID ) { return; }

		// 攻撃スキルを実行
		Skill( GetEnemySkillId( 0 ) );
	}

	/// <summary>
	/// プレハブの複製SPAWNで呼ばれる
	/// </summary>
	/// <param name="parent">親</param>
	/// <param name="parentTransform">親から接続するジョイント</param>
	/// <returns>成功失敗</returns>
	public override bool SetParentMonster( Monster parent, Transform parentTransform )
	{
		// parent must be non-null, because its OnDeadPopedEnemy is subscribed. The method returns
		// true whatever the base returns.
		base.SetParentMonster( parent, parentTransform );
		// ブレードタンク本体と紐付け
		OnDead += parent.OnDeadPopedEnemy;
		return true;
	}

	/// <summary>
	/// 弱点部位ジョイント取得
	/// </summary>
	/// <returns>弱点部位ジョイント</returns>
	/// <param name="attacker">攻撃者</param>
	public override Transform GetWeakPointTransform( StageObject attacker )
	{
		// TargetCursorとのつじつまあわせ
		if ( m_bladeTransform != null ) return m_bladeTransform;
		return base.GetWeakPointTransform( attacker );
	}

	/// <summary>
	/// ターゲットカーソルジョイント取得
	/// </summary>
	/// <returns>ターゲットカーソルジョイント</returns>
	public override Transform GetTargetCursorTransform()
	{
		// ターゲットカーソルは出さない
		return null;
	}

	/// <summary>
	/// ローカルの位置と回転をリセット
	/// </summary>
	private void SetInit()
	{
		// Zeroing the local position and rotation snaps the part exactly onto its parent joint.
		transform.localPosition	= Vector3.zero;
		transform.localRotation	= Quaternion.identity;
	}
}
