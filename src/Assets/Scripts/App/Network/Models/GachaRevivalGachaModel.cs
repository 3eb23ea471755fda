using System;
using System.Collections.Generic;
using UnityEngine;

// 復刻ガチャ情報
public class GachaRevivalGachaModel : BaseModel
{
	public string comingSoonText;
	public int id;
	public string openScheduled;
	public int[] ticketIds;
	public int type;
	public string revivalImg;
	public int oldStyleBanner;
	public GachaRevivalGachaModel.GachaType Type { get { return (GachaRevivalGachaModel.GachaType)type; } }
	public bool IsOldStyleBanner { get { return oldStyleBanner == 1; } }
	public string PathRevivalImg { get { return string.Format("TexturesDL/Gacha/Revival/{0}.png", revivalImg); } }
	public enum GachaType
	{
		Chara = 1,
		Weapon = 2,
	}
}
