/*
 * Turns direct children of tPlane into parts of the rotating plane: each child named "toge" gets a
 * sure-hit attack collider matching its BoxCollider, and each child named "pusher" forwards its
 * collisions to the parent.
 */
using UnityEngine;

public class RotateDamagingPlane : RotatePushingPlane {

	const int ATTACK_DATA_INDEX_KEY = 30003300;

	
	protected override void SetupColliders ()
	{
		for( int i=0; i<tPlane.childCount; i++ ){
			
			Transform t = tPlane.GetChild(i);

			if( t != null && t.gameObject.name == "toge" ){

				this.SetAttackCollsion(t);

			}else if( t != null && t.gameObject.name == "pusher" ){

				t.gameObject.AddComponent<SendCollisionToParent>();
			}
		}
	}


	protected void SetAttackCollsion( Transform toge ){

		BoxCollider col = toge.GetComponent<BoxCollider>();

		var atc = col.gameObject.AddComponent<AttackCollision>();
		atc.SetCollisionData(float.PositiveInfinity, col.center, col.size, this.GetAttackValueFromGenerateData(100), 100);

		atc.SetupAttacker(this);
		atc.attack.IsSurehit = true;
		
		// Without this key in the table, atc.hit is not assigned here.
		if( AttackTable.Datas.ContainsKey(ATTACK_DATA_INDEX_KEY) ){
			atc.hit = AttackTable.Datas[ATTACK_DATA_INDEX_KEY].hitDatas[0];
		}
	}
}
