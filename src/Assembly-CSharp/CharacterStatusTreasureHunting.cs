/*
 * Shows a pointer effect that turns toward the nearest unopened treasure box and drives the
 * playback speed of the base status effect by distance. Setup picks the base effect ID and the
 * pointer effect ID. PlayEffect, OnEnable and Update create the pointer under the owner's status
 * transform. Each Update scans the current stage's boxes, aims the pointer, and sets the speed.
 * When no box can be reached, the pointer is destroyed and the speed drops to its minimum.
 */
using UnityEngine;

public class CharacterStatusTreasureHunting : CharacterStatus {
	protected EffectController allowEffect;
	protected float minConstDistance;	
	
	/// <summary>
	/// Pointer effect ID: -1 means none. Setup sets it and DeleteEffect resets it, which stops
	/// OnEnable from replaying it.
	/// </summary>
	protected	int		allowEffectId		= -1;
	
	/// <summary>
	/// Playback speed range for the base effect: maxWave when on top of a box, minWave at range or
	/// with no box.
	/// </summary>
	protected float		maxWave 			= 8.0f;
	protected float		minWave 			= 1.0f;
	
	protected	float		maxConstDistance	= 8.0f;
	
	public CharacterStatusTreasureHunting() : base() {}
	
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		// A non-positive hit.num2 falls back to effect ID 0.
		int effectId = 0;												// エフェクトID
		if( 0 < hit.num2 )
		{
			effectId = hit.num2;
		}
		statusId = (int)Refer.Status.TreasureHunting;
		// The pointer uses the next ID after the base effect, e.g. num2 = 120 gives 121; with num2
		// ≤ 0 it becomes 1.
		allowEffectId = effectId + 1;
		base.Setup( owner, hit, effectId );
	}
	
	protected override void PlayEffect ( int id )
	{
		base.PlayEffect(id);
		
		// Rebuilt only when missing or already destroyed, so repeated plays don't stack pointers.
		if( allowEffect == null || allowEffect.IsDestroyed )
		{
			Transform t = owner.statusTransform;

			allowEffect = Singleton<EffectManager>.I.Create( allowEffectId, t );
			
			if ( allowEffect != null ){
				// Attached with zero offset and unit scale; isDependRotation is off so Update can
				// aim it freely.
				allowEffect.Parent = t;
				allowEffect.LocalPosition = Vector3.zero;
				allowEffect.LocalScale = Vector3.one;
				allowEffect.isDependRotation = false;
			}
		}

	}
	
	protected override void OnEnable()
	{
		if ( allowEffectId >= 0 ) {
			PlayEffect( allowEffectId );
		}
		
		base.OnEnable();
	}
	
	protected override void OnDisable()
	{	
		if( allowEffect != null ) {
			Singleton<EffectManager>.I.Destroy( allowEffect, true );
			allowEffect = null;
		}

		base.OnDisable();
	}

	protected override void DestoryEffect()
	{	
		if( allowEffect != null ) {
			Singleton<EffectManager>.I.Destroy( allowEffect, true );
			allowEffect = null;
		}
		
		base.DestoryEffect();
	}
	
	protected override void Update()
	{
		base.Update();
		
		// 未開封の宝箱があるかチェック
		int boxNum = 0;
		Vector3 boxPos = Vector3.zero;
		// Starts at MaxValue so the first counted box always becomes the nearest.
		float distance = float.MaxValue;
		
		if( Singleton<InGameManager>.IsValid() )
		{
			InGameManager.Stage stage = Singleton<InGameManager>.I.stages[ Singleton<InGameManager>.I.currentStageId ];
			InGameManager.TreasureBox[] treasureBoxs = stage.treasureBoxs.ToArray();
			for( int loopCount=0; loopCount< treasureBoxs.Length; ++loopCount )
			{
				if( !treasureBoxs[loopCount].isOpened )
				{
					// Recreated here if an earlier Update destroyed it because no boxes were left.
					if( allowEffect == null )
					{
						Transform t = owner.statusTransform;
			
						allowEffect = Singleton<EffectManager>.I.Create( allowEffectId, t );
						
						if ( allowEffect != null ){
							allowEffect.Parent = t;
							allowEffect.LocalPosition = Vector3.zero;
							allowEffect.LocalScale = Vector3.one;
							allowEffect.isDependRotation = false;
						}
					}
		
					TreasureBoxSpawnPoint treasurePos = Singleton<StageManager>.I.GetTreasureBoxSpawnPoint( treasureBoxs[loopCount].data.spawnId );
					// Boxes without a spawn point, or a pointer that failed to create, are skipped
					// and not counted in boxNum.
					if( treasurePos == null || treasurePos.myTransform == null || allowEffect == null || allowEffect.myTransform == null ){
						continue;
					}
					
					// boxNum counts only boxes that were actually measured, so the else branch
					// below also runs when the InGameManager is not valid.
					++boxNum;
					
					float tmpDistance = Vector3.Distance( treasurePos.myTransform.position, allowEffect.myTransform.position );
					if( tmpDistance < distance )
					{
						distance = tmpDistance;
						boxPos = treasurePos.myTransform.position;
					}
				}
			}
		}
		
		
		if( allowEffect != null )
		{
			// Closeness maps to speed: vec = 1 - clamp01(distance / range). With minConstDistance
			// at 0 and a box 4 away, vec = 0.5 and wave = 7 × 0.5 + 1 = 4.5. At 8 or beyond, the
			// speed is 1.
			if( 0 < boxNum )
			{
				// 宝箱があったら
				float vec = 1.0f - Mathf.Clamp01( distance/(maxConstDistance-minConstDistance) );
				float wave = (maxWave-minWave) *vec + minWave;
				
				if( effect != null )
				{
					effect.SetPlaySpeed( wave );
				}
				
				// エフェクト回転
				Vector3 forward = (boxPos - allowEffect.myTransform.position).normalized;
				// The vertical part is zeroed so the pointer only turns on the horizontal plane.
				forward.y = 0.0f;
				allowEffect.myTransform.forward = forward;
				
			}else{
				// No reachable box: drop the pointer and fall back to the slowest speed.
				Singleton<EffectManager>.I.Destroy( allowEffect, true );
				allowEffect = null;
				
				if( effect != null )
				{
					effect.SetPlaySpeed( minWave );
				}
				
			}
		}
	}
	
	protected override void OnDestroy()
	{
		if( allowEffect != null )
		{
			// Destroyed through the manager only when it manages the effect and still exists. The
			// reference is cleared either way.
			if( allowEffect.isManaged )
			{
				if (Singleton<EffectManager>.IsValid()){
					Singleton<EffectManager>.I.Destroy( allowEffect, true );
				}
			}
			allowEffect = null;
		}
		
		base.OnDestroy();
	}
	
	public override bool IsBad()
	{
		return false;
	}
	public override void DeleteEffect()
	{
		DestoryEffect();
		esn = -1;
		allowEffectId = -1;
		groundEffect = false;
	}
	public override void Replay()
	{
		// Rebuilds the pointer only while one is showing, with a positive ID, a live owner and no
		// ground effect.
		if( allowEffect != null && allowEffectId > 0 && owner != null && groundEffect == false )
		{
			DestoryEffect();
			PlayEffect( allowEffectId );
		}
		base.Replay();
	}
};
