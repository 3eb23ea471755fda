/*
 * Data for one revival gacha entry, which can also serve as a gacha banner through the
 * IGachaBannerModel interface. Read-only properties turn the raw integer codes into typed values:
 * type becomes GachaType, linkType becomes LINK_TYPE, and oldStyleBanner becomes a flag that is
 * true only for 1. The banner image path reuses the revival image path built from revivalImg, e.g.
 * "abc" gives "TexturesDL/Gacha/Revival/abc.png".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 復刻ガチャ情報
public class GachaRevivalGachaModel : BaseModel, UI_GachaEventBanner.IGachaBannerModel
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

	// バナー表示用（UI_GachaEventBanner.IGachaBannerModel）
	public int linkType;
	public string newsLinkUrl;
	public string term;
	public string caution;
	public string PathBannerImg { get { return PathRevivalImg; } }	// 一覧の項目のバナーは復刻の画像（一覧はそれだけを読む: UI_GachaRevivalListDialog.CreateBanner）
	public GachaMaster.LINK_TYPE LinkType { get { return (GachaMaster.LINK_TYPE)linkType; } }
	public string NewsLinkUrl { get { return newsLinkUrl; } }
	public string Term { get { return term; } }
	public string Caution { get { return caution; } }

	public enum GachaType
	{
		Chara = 1,
		Weapon = 2,
	}
}
