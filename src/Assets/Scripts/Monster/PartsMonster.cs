/*
 * A Monster that acts as part of a parent monster. It has no AI, no controller, no push,
 * attraction, debuff, knockback move or motion, and skips its own position update. It takes only
 * gain statuses and counts no back attacks. When a parent is known, the part's cluster id minus
 * the parent's becomes a key for finding the parent's parts, hit-flash and catch transforms. This
 * runs in both SetupBehaviour and SetParentMonster, so either call order ends configured.
 */
using UnityEngine;

public class PartsMonster : Monster
{
	// NOTE: Behaviourだと座りにくい情報のみここに
	protected Monster parentMonster = null;
	protected GameObject parentPartsGameObject = null;
	protected GameObject parentCatchGameObject = null;

	protected MonsterBehaviourPartial behaviourPartial = null;

	public override bool HasAI() { return false; }
	public override bool IsDebuffEnabled { get { return false; } }
	public override bool IsAttractEnabled { get { return false; } }
	public override bool IsEnablePush()
	{
		return false;
	}
	protected override bool IsKnockBackMove()
	{
		return false;
	}

	public override void PlayMotionIdle() { }
	public override void PlayMotionIdleStun() { }
	public override void PlayMotionWalk() { }
	public override void PlayMotionRun() { }
	public override void PlayMotionDamage() { }
	public override void PlayMotionGuard() { }

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		this.behaviourPartial = CreateBehaviour( MonsterBehaviour.BehaviourType.Partial ) as MonsterBehaviourPartial;

		if( this.parentMonster != null )
		{
			// 親なら設定
			this.behaviourPartial.SetParentMonster( this.parentMonster );

			// Example: a parent cluster id of 10 and a part cluster id of 12 give key 2, the same
			// offset that a PopEnemyParam with ClusterId 2 filters on.
			int key = this.stageEnemyData.data.clusterId - this.parentMonster.stageEnemyData.data.clusterId;
			this.SetPartsGameObject( key );
			this.SetHitFlashPartsGameObject( key );
			this.SetCatchGameObject( key );
		}
	}

	public override bool SetParentMonster( Monster parent, Transform parentTransform )
	{
		// The base result is ignored; this override always returns true, so the part is always
		// treated as parented.
		base.SetParentMonster( parent, parentTransform );

		this.parentMonster = parent;
		
		// If SetupBehaviour has not run yet, behaviourPartial is null and the key setup waits for
		// it.
		if( this.behaviourPartial != null && this.parentMonster != null )
		{
			// 親なら設定
			this.behaviourPartial.SetParentMonster( this.parentMonster );

			int key = this.stageEnemyData.data.clusterId - this.parentMonster.stageEnemyData.data.clusterId;
			this.SetPartsGameObject( key );
			this.SetHitFlashPartsGameObject( key );
			this.SetCatchGameObject( key );
		}

		// 子として登録
		this.JointParent( parentTransform );

		return true;
	}

	// Transformでいうクラッチはキャッチじゃなくて土偶乙女のクラッチ
	protected void SetPartsGameObject( int key )
	{
		if( this.parentMonster == null )
			return;

		string transformName = this.parentMonster.GetPartsTransformName( key );
		if( ! string.IsNullOrEmpty( transformName ) )
		{
			Transform transform = this.parentMonster.SearchTransform( transformName, true );
			if( transform != null )
			{
				// The found object is kept so SetActivePartsGameObject and SetVisiblePartsRenderer
				// can switch it later, and it is activated now.
				parentPartsGameObject = transform.gameObject;
				parentPartsGameObject.SetActive( true );
			}
		}
	}

	protected void SetHitFlashPartsGameObject( int key )
	{
		if( this.parentMonster == null )
			return;

		string transformName = this.parentMonster.GetHitFlashTransformName( key );
		if( !string.IsNullOrEmpty( transformName ) )
		{
			Transform transform = this.parentMonster.SearchTransform( transformName, true );

			if( transform != null )
			{
				// Both static and skinned mesh renderers under the parent's hit-flash transform
				// are passed to SetToonRenderers.
				this.SetToonRenderers<MeshRenderer>( transform.gameObject );
				this.SetToonRenderers<SkinnedMeshRenderer>( transform.gameObject );
			}
		}
	}

	protected void SetCatchGameObject( int key )
	{
		if( this.parentMonster == null )
			return;

		string transformName = this.parentMonster.GetCatchTransformName( key );
		if( ! string.IsNullOrEmpty( transformName ) )
		{
			Transform transform = this.parentMonster.SearchTransform( transformName, true );
			if( transform != null )
			{
				parentCatchGameObject = transform.gameObject;
				parentCatchGameObject.SetActive( true );
			}
		}
	}

	protected override DamageData CreateDamageData( GameObject hitObj, AttackCollision ac, bool isBackAttack )
	{
		// 背後にいるかどうかは親変更
		return base.CreateDamageData( hitObj, ac, false );
	}

	protected override bool BackAttack( Player p, AttackTable.HitData hit )
	{
		return false;
	}

	protected override CharacterController SetupCharacterController()
	{
		return null;
	}

	public override Transform GetWeakPointTransform( StageObject attacker )
	{
		// Hits and pulls measure from the part's own transform.
		return myTransform;
	}

	public override void UpdatePosition() { }
	public override void Status( StatusData status )
	{
		// Only gain statuses reach the base handler; all others are ignored.
		if( status.IsGainStatus() )
		{
			base.Status( status );
		}
	}

	public void SetActivePartsGameObject( bool active )
	{
		if( parentPartsGameObject != null )
		{
			parentPartsGameObject.SetActive( active );
		}
	}
	public void SetActiveCatchGameObject(bool active)
	{
		if(parentCatchGameObject != null)
		{
			parentCatchGameObject.SetActive(active);
		}
	}
	public void SetVisiblePartsRenderer( bool enable )
	{
		if( parentPartsGameObject != null )
		{
			parentPartsGameObject.renderer.enabled = enable;
		}
	}
}
