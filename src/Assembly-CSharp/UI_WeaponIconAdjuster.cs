/*
 * Resizes a UI sprite from an inspector table of width and height entries indexed by advanced job
 * level. A level with no entry leaves the sprite at its current size. The card overloads only read
 * the card's advanced job level.
 */
using UnityEngine;
using System;




[Serializable]
public class UI_WeaponIconAdjuster
{
	
	[Serializable]
	public class AdjustmentInfo
	{
		
		public int	width;
		
		public int	height;
	}
	

	[SerializeField]
	private AdjustmentInfo[]	m_AdjustmentInfoArray;
	/// <summary>
	/// Returns the entry at the level's index when Util.Within accepts it, and otherwise null.
	/// </summary>
	private AdjustmentInfo	GetInfo(int advancedJobLevel)
	{
		if(Util.Within(this.m_AdjustmentInfoArray, advancedJobLevel) == true)
		{
			return this.m_AdjustmentInfoArray[advancedJobLevel];
		}
		
		return null;
	}
	
	

	
	public int	GetWidth(CardModel.Param card, UISprite sprite)
	{
		return GetWidth(card.advancedJobInfo.level, sprite);
	}

	public int	GetWidth(int advancedJobLevel, UISprite sprite)
	{
		AdjustmentInfo info = GetInfo(advancedJobLevel);
		// A null entry returns the sprite's own width, so Apply writes back the value it already
		// had.
		return (info != null) ? info.width : sprite.width;
	}
	

	public int	GetHeight(CardModel.Param card, UISprite sprite)
	{
		return GetHeight(card.advancedJobInfo.level, sprite);
	}

	public int	GetHeight(int advancedJobLevel, UISprite sprite)
	{
		AdjustmentInfo info = GetInfo(advancedJobLevel);
		return (info != null) ? info.height : sprite.height;
	}
	

	
	
	public void	Apply(CardModel.Param card, UISprite sprite)
	{
		Apply(card.advancedJobInfo.level, sprite);
	}

	public void	Apply(int advancedJobLevel, UISprite sprite)
	{
		// Width and height are looked up separately, and each one falls back to the sprite's
		// current value on its own.
		sprite.width = GetWidth(advancedJobLevel, sprite);
		sprite.height = GetHeight(advancedJobLevel, sprite);
	}
	
	
}
