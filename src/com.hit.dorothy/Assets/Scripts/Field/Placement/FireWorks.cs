/*
 * Plays the fireworks effect on Start, parented to this object at zero local offset and unit
 * scale. effectId starts at -1, so SetEffectId assigns the fireworks id before PlayEffect runs.
 */
using UnityEngine;
public class FireWorks : PlacementObject {

	private int effectId = -1;
	
	protected override void Start()
	{
		base.Start();

		SetEffectId();
		PlayEffect();
	}

	private void SetEffectId()
	{
		if( effectId > 0 )
		{
			return;
		}
		effectId = (int)EffectManager.Effect.FireWorks;
	}

	private void PlayEffect()
	{
		if( effectId < 0 )
		{
			//HARDCODE_PLACEOBJ_FIREWORKS_DONT_SET_EFFECTID = 花火のエフェクトidが設定されていません
			var message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HARDCODE_PLACEOBJ_FIREWORKS_DONT_SET_EFFECTID );
			return;
		}

		EffectController effect = Singleton<EffectManager>.I.Create(effectId, this.transform);
		if( effect != null ) 
		{
			effect.Parent		= this.transform;
			effect.LocalPosition= Vector3.zero;
			effect.LocalScale   = Vector3.one;
		}
	}
}
