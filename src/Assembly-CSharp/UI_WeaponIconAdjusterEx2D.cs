/*
 * Sets an exSprite's scale from an inspector table indexed by advanced job level, and leaves the
 * scale untouched for levels without an entry.
 */
using UnityEngine;
using System;




[Serializable]
public class UI_WeaponIconAdjusterEx2D
{
	
	[Serializable]
	public class AdjustmentInfo
	{
		
		public Vector2	scale;
	}
	

	[SerializeField]
	private AdjustmentInfo[]	m_AdjustmentInfoArray;
	private AdjustmentInfo	GetInfo(int advancedJobLevel)
	{
		if(Util.Within(this.m_AdjustmentInfoArray, advancedJobLevel) == true)
		{
			return this.m_AdjustmentInfoArray[advancedJobLevel];
		}
		
		return null;
	}
	

	
	
	public void	Apply(int advancedJobLevel, exSprite sprite)
	{
		AdjustmentInfo info = GetInfo(advancedJobLevel);
		if(info != null)
		{
			sprite.scale = info.scale;
		}
	}
	
}
