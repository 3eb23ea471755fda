/*
 * A bullet that passes through stage geometry but still hits opposing characters. Both stage
 * checks return false, so no obstacle ends or spares it on stage grounds. IsValidCollision decides
 * hits purely from how this bullet's layer pairs with the collider's layer.
 */
using UnityEngine;

/// <summary>
/// フィールドの壁を貫通する弾（敵は当たる）
/// </summary>
public class PenetrateWallButEnemyBulletController : BulletController
{
	/// <summary>
	/// 消滅させない障害物を取得するかどうか
	/// </summary>
	protected override bool IsInvalidStageCollision(Collider collider)
	{
		return false;
	}

	/// <summary>
	/// ステージ障害物に当たるかどうか
	/// </summary>
	protected override bool IsStageCollision(Collider collider)
	{
		return false;
	}

	/// <summary> 障害物判定 </summary>
	protected override bool IsValidCollision(Collider collider)
	{
		// Never taken in this class, because IsStageCollision returns false here; a subclass that
		// overrides it would get a hit from this line.
		if( this.IsStageCollision( collider ) )return true;                                                 // ステージ障害物判定
		int colliderLayer = collider.gameObject.layer; // 接触対象のレイヤー
		// モンスターが攻撃した際
		if( this.gameObject.layer == LayerMask.NameToLayer( "MonsterAction" ) )
		{                                                     // 攻撃元オブジェクトのレイヤー
			if( colliderLayer == LayerMask.NameToLayer( "Player" ) || colliderLayer == LayerMask.NameToLayer( "Friend" ) )
			{ // 対象がプレイヤー
				// A valid player or friend target is still rejected when the monster-action
				// stage-object filter says so.
				if( IsInvalidMonsterActionCollisionStageObjects( collider ) ) return false;
				return true; // 攻撃可能
			}
		}
		// プレイヤーが攻撃した際
		else if( this.gameObject.layer == LayerMask.NameToLayer( "PlayerAction" ) )
		{ // 攻撃元オブジェクトのレイヤー
			// Player-side bullets also hit breakable stage objects; the player-action filter can
			// still reject the contact.
			if( colliderLayer == LayerMask.NameToLayer( "Monster" ) || colliderLayer == LayerMask.NameToLayer( "BreakableStageObject" ) )
			{   // 対象がモンスター
				if( IsInvalidPlayerActionCollisionStageObjects( collider ) ) return false;
				return true; // 攻撃可能
			}
		}
		// ステージのアクションエクスプロージョンが攻撃した際
		else if( this.gameObject.layer == LayerMask.NameToLayer( "StageAction" ) )
		{ // 攻撃元オブジェクトのレイヤー
			//自分に当たらないようにする
			if( colliderLayer == LayerMask.NameToLayer( "Player" ) ||
				colliderLayer == LayerMask.NameToLayer( "BreakableStageObject" ) ||
				colliderLayer == LayerMask.NameToLayer( "Friend" ) )
			{
				// Bullets launched by the stage skip the object that shot them. This reads
				// shooter, so shooter must be set.
				if( this.shooter.gameObject != collider.gameObject )
				{
					return true; // 攻撃可能
				}
			}
		}
		return false; // 攻撃不能
	}
}
