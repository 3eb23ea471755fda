/*
 * Variant of Monster_2088 that looks for its partner at clusterId + 1 and does not hide itself at
 * start, since PreModeChangeAction is empty. Its death and appear skills always come from
 * monsterData. It forces attack mode while angry, and its death also kills a living partner. Under
 * mode-change AI, a barrier timing out or breaking first removes all statuses.
 */
using UnityEngine;

public class Monster_2087 : Monster_2088
{
	#region 怒りオーラEffectID
	public override int AngryEffectId
	{
		get { return 12259; }
	}
	#endregion
	
	protected override void PreModeChangeAction()
	{
	}
	
	protected override void FindPartnerData()
	{
		if(MonsterAi == (int)AIType.ModeChange) {
			partnerEnemyData = MonsterUtility.GetEnemyDataFromClusterId(stageEnemyData, stageEnemyData.data.clusterId + 1);
		}
	}

	public override int GetEnemySkillId_Death()
	{
		return monsterData.deathSkillId;
	}
	
	public override int GetEnemySkillId_Appear()
	{
		return monsterData.appearSkillId;
	}
	
	protected override void Angry(float time)
	{
		base.Angry(time);
		IsForceAttackMode = true;
	}
	
	public override void OnCoolDownAngry()
	{
		base.OnCoolDownAngry();
		IsForceAttackMode = false;
	}
	
	/// <summary>
	/// args are typeId, p1, p2, p3, boneName and offset; returns null when no attack is in
	/// progress.
	/// </summary>
	public override BulletController OmegaShootBulletAtTarget(object[] args)
	{
		int typeId = (int)args[0];
		int p1 = (int)args[1];
		float p2 = (float)args[2];
		float p3 = (float)args[3];
		string boneName = (string)args[4];
		Vector3 offset = (Vector3)args[5];
		
		if(currentAttack == null)
			return null;
		var bc = Shoot(typeId, p1, p2, p3, boneName, offset, true, 0f, 10f, false, false);
		var cb = bc as CurveBulletController;
		if(cb != null) {
			var targetPos = GetTargetPosition();
			// The target is jittered by up to 1 unit in x and z, then shifted along the line from
			// the target towards this monster by -0.5 to min(distance, 5.5). For example, at
			// distance 3 the shift lies between 0.5 past the target and 3 towards the monster.
			targetPos += new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));

			var dir = myTransform.position - GetTargetPosition();
			var distance = dir.magnitude;
			dir.Normalize();
			targetPos += dir * Random.Range(-0.5f, Mathf.Min(distance, 5.5f));
			
			cb.SetupEndPosition(targetPos, iTween.EaseType.easeInSine, 1f, 1f); 
		}

		return bc;
	}
	
	public override void OnCompleteBarrierTimeUp()
	{
		if(IsModeChange) {
			RemoveStatusAll();
		}
		
		base.OnCompleteBarrierTimeUp();
	}
	
	public override void OnCompleteBarrierBreak()
	{
		if(IsModeChange) {
			RemoveStatusAll();
		}
		
		base.OnCompleteBarrierBreak();
	}
	
	public override void PlayMotionIdleStun()
	{
	}
	
	public override void PlayMotionDamage()
	{
	}
	
	public override void PlayMotionWalk()
	{
	}
	
	public override void PlayMotionRun()
	{
	}
	
	public override void PlayMotionGuard()
	{
	}
	
	public override void Death()
	{
		// base.Death runs first, then a partner that is still alive is killed as well.
		base.Death();

		if(partnerMonster != null && partnerMonster.IsAlive()) {
			partnerMonster.Death();
		}
	}
}
