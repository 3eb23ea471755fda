/*
 * Chooses up to four resistance icons for a character: up to two element icons, then up to two
 * weapon icons. They are drawn from the low blocks of its defence, or of its barrier when it is a
 * monster that has one. Each icon's sprite is named from its type, and only the icons in use stay
 * active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_EnemyRegistIcon : MonoBehaviour
{
	/// <summary>
	/// 表示できるRegistアイコンの数
	/// </summary>
	private enum Icon
	{
		Icon1	= 0,
		Icon2	= 1,
		Icon3	= 2,
		Icon4	= 3,
		IconMax	= 4,
	}

	[SerializeField]
	private List<exSprite> exRegistIcons = new List<exSprite>();

	private List<int> typeList = new List<int>();

	public void SetRegistIcon(Character chara, StageObject.Defence defence)
	{
		if (chara == null || defence == null)
		{
			return;
		}
		
		int count	= 0;

		// リストをクリア
		typeList.Clear();

		bool						allBreak			= true;
		List<AttributeBlock.Param>	attributeBlockList	= defence.AttributeBlock.GetLowBlock();
		List<WeaponAttributeBlock.Param>	weponAttributeBlockList	= defence.WeaponAttributeBlock.GetLowBlock();
		
		// エネミーのバリアの場合、パッシブバリア相性はバリアからもってくる
		Monster	monster	= chara as Monster;
		if (monster != null && monster.GetMonsterBarrierDefence()!=null)
		{
			attributeBlockList	= monster.GetMonsterBarrierDefence().AttributeBlock.GetLowBlock();
			weponAttributeBlockList	= monster.GetMonsterBarrierDefence().WeaponAttributeBlock.GetLowBlock();
		}

		for (int i = 0; i < attributeBlockList.Count; ++i) {
			AttributeBlock.Param	data	= attributeBlockList[i];
			// The scan stops at the first change in block value once a type has been collected.
			// Only such a stop keeps the list; a full scan with no change clears it.
			if( i>0 && typeList.Count>0 && attributeBlockList[i-1].elemBlock != data.elemBlock ) {
				allBreak	= false;
				break;
			}
			
			// Invalidated elements, blocks of 100 or more, and elements the character hides are
			// left out.
			if (defence.ElementInvalid.IsElementInValid(data.elemType))
			{
				continue;
			}
			
			if( data.elemBlock>=100 ) {
				continue;
			}
			
			if (chara.IsVisibleElementBlock(data.elemType) == false)
			{
				continue;
			}
			
			typeList.Add( data.elemType );
		}
		if( allBreak == true ) {
			typeList.Clear();	// 被りが無い
		} else {
			// b - a sorts the types from highest to lowest.
			typeList.Sort( (int a,int b)=>{ return b-a; });
		}
		

		for (int i = 0; i < typeList.Count; ++i) {
			// The type is padded to two digits in the sprite name, so type 3 uses att_03.
			exRegistIcons[count].SetSprite(exRegistIcons[count].atlas, exRegistIcons[count].atlas.GetIndexByName("att_" + typeList[i].ToString("D2")), false);
			exRegistIcons[count].Commit();
			
			++count;
			
			// Stops once two element icons have been set.
			if (count > (int)Icon.Icon2)
			{
				break;
			}
		}
		
		// リストをクリア
		typeList.Clear();

		
		allBreak	= true;
		for (int i = 0; i < weponAttributeBlockList.Count; ++i) {
			WeaponAttributeBlock.Param	data	= weponAttributeBlockList[i];
			if( i>0 && typeList.Count>0 && weponAttributeBlockList[i-1].weaponBlock != data.weaponBlock ) {
				allBreak	= false;
				break;
			}

			if( data.weaponBlock>=100 ) {
				continue;
			}
			
			if (chara.IsVisibleWeaponAttributeBlock(data.weaponType) == false)
			{
				continue;
			}
			
			typeList.Add( data.weaponType );
		}
		if( allBreak == true ) {
			typeList.Clear();	// 被りが無い
		} else {
			typeList.Sort( (int a,int b)=>{ return b-a; });
		}

		for (int i = 0; i < typeList.Count; ++i) {
			exRegistIcons[count].SetSprite(exRegistIcons[count].atlas, exRegistIcons[count].atlas.GetIndexByName("att_ene_" + typeList[i].ToString("D2")), false);
			exRegistIcons[count].Commit();
			
			++count;
			
			// Weapon icons follow the element icons and end after two, or when the slots run out;
			// two of each fills four slots.
			if (count >= exRegistIcons.Count || i >= 1)
			{
				break;
			}
		}
		
		// 使用するアイコンを返す
		for (int i = 0; i < exRegistIcons.Count; ++i) {
			// The first count icons stay active and the rest are hidden.
			exRegistIcons[i].gameObject.SetActive(i < count);
		}
	}
	
	public void SetRegistIconVisible(bool visible)
	{
		for (int i = 0; i < exRegistIcons.Count; ++i) {
			if (exRegistIcons[i] != null) {
				exRegistIcons[i].gameObject.SetActive(visible);
			}
		}
	}
}
