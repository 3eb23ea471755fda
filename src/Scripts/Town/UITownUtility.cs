/*
 * Builds display rows showing which character stats a town building raises, comparing three
 * building infos (current, previous and next), and formats those values as text.
 * CreateBuildCharaParamUpWorkList turns six basic stats, plus the fire, water and thunder entries
 * of elemAtkUp, into BuildCharaParamUpWork rows. It skips any stat that none of the three infos
 * raises. GetCharacterStatusUpCount and HasBuildCharacterStatusUp count the raised stats of a
 * single info.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class UITownUtility
{
	/// <summary>
	/// 建物キャラクタのパラメータ上昇値情報
	/// </summary>
	public class BuildCharaParamUpWork
	{
		/// <summary>
		/// 上昇タイプ
		/// </summary>
		public enum StatusUpType
		{
			None,
			Percent,
			Fixed,			
		}

		/// <summary>
		/// Values default to 0, which is what a row keeps for an info that does not raise the stat.
		/// </summary>
		public float currentValue = 0;
		public float prevValue = 0;
		public float nextValue = 0;
		public string spriteName = string.Empty;
		public string titleIconName = string.Empty;
		public StatusUpType statusUpType = StatusUpType.Percent;

		/// <summary>
		/// 文字列のパラメータを取得
		/// </summary>
		/// <param name="type"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		public static string GetParamString( StatusUpType type, float param )
		{
			// Fixed rounds to a whole number, so 12.6 gives "+13". Percent keeps the default float
			// text, so 12.5 gives "+12.5%". None gives an empty string.
			switch ( type )
			{
				case StatusUpType.Fixed:
					return String.Format( "+{0}", param.ToString("F0"));

				case StatusUpType.Percent:
					return String.Format( "+{0}%", param.ToString());

				default:
					return string.Empty;
			}
		}
	}

    public static BuildCharaParamUpWork[] CreateBuildCharaParamUpWorkList(BuildingModel.BuildingInfo currentInfo, BuildingModel.BuildingInfo prevInfo, BuildingModel.BuildingInfo nextInfo)
	{
        List<BuildCharaParamUpWork> buildCharaParamUpWorkList = new List<BuildCharaParamUpWork>();

        // Indexed the same as the three arrays below: atk, def, hit, agi, HP, SP.
        string[] spriteNameList = new string[] {
            "txt_st_atk", 
            "txt_st_def", 
            "txt_st_hit",
            "txt_st_agi",
            "text_building_HP", 
            "text_building_SP"
        };

        // 各パラメータの増分値を取り出し
        string[] equipparamUpChecks = new string[]
        {
            currentInfo == null || !(0f < currentInfo.atkUp) ? string.Empty : currentInfo.atkUp.ToString(),
            currentInfo == null || !(0f < currentInfo.defUp) ? string.Empty : currentInfo.defUp.ToString(),
            currentInfo == null || !(0f < currentInfo.hitUp) ? string.Empty : currentInfo.hitUp.ToString(),
            currentInfo == null || !(0f < currentInfo.agiUp) ? string.Empty : currentInfo.agiUp.ToString(),
            currentInfo == null || !(0f < currentInfo.hpUp)  ? string.Empty : currentInfo.hpUp.ToString(),
            currentInfo == null || !(0f < currentInfo.spUp)  ? string.Empty : currentInfo.spUp.ToString(),
        };

        // Each info yields one string per stat: its value as text when above 0, otherwise empty,
        // and all empty for a null info. An empty string marks a stat that the info does not
        // raise.
        string[] prevEquipParamUpChecks = new string[] 
        {
            prevInfo == null || !(0f < prevInfo.atkUp) ? string.Empty : prevInfo.atkUp.ToString(),
            prevInfo == null || !(0f < prevInfo.defUp) ? string.Empty : prevInfo.defUp.ToString(),
            prevInfo == null || !(0f < prevInfo.hitUp) ? string.Empty : prevInfo.hitUp.ToString(),
            prevInfo == null || !(0f < prevInfo.agiUp) ? string.Empty : prevInfo.agiUp.ToString(),
            prevInfo == null || !(0f < prevInfo.hpUp)  ? string.Empty : prevInfo.hpUp.ToString(),
            prevInfo == null || !(0f < prevInfo.spUp)  ? string.Empty : prevInfo.spUp.ToString(),
        };

        string[] nextEquipParamUpChecks = new string[] 
        {
            nextInfo == null || !(0f < nextInfo.atkUp) ? string.Empty : nextInfo.atkUp.ToString(),
            nextInfo == null || !(0f < nextInfo.defUp) ? string.Empty : nextInfo.defUp.ToString(),
            nextInfo == null || !(0f < nextInfo.hitUp) ? string.Empty : nextInfo.hitUp.ToString(),
            nextInfo == null || !(0f < nextInfo.agiUp) ? string.Empty : nextInfo.agiUp.ToString(),
            nextInfo == null || !(0f < nextInfo.hpUp)  ? string.Empty : nextInfo.hpUp.ToString(),
            nextInfo == null || !(0f < nextInfo.spUp)  ? string.Empty : nextInfo.spUp.ToString(),
        };

        for (int i = 0; i < 6; i ++)
		{
			string current	= equipparamUpChecks[i];
			string prev		= prevEquipParamUpChecks[i];
			string next		= nextEquipParamUpChecks[i];
			// A stat becomes a row only if at least one of the three infos raises it.
			if (	string.IsNullOrEmpty(current)
				&&	string.IsNullOrEmpty(prev)
				&&	string.IsNullOrEmpty(next))
			{
				continue;
			}

			string spriteName = spriteNameList[i];
			BuildCharaParamUpWork work = new BuildCharaParamUpWork();
			work.statusUpType = BuildCharaParamUpWork.StatusUpType.Percent;
            work.spriteName = spriteName;

            // Values are parsed back from the strings, so a stat an info does not raise stays 0:
            // current atkUp 5, prev null and next atkUp 8 give 5, 0 and 8.
            if (!string.IsNullOrEmpty(current))
            {
                float.TryParse(current, out work.currentValue);
            }
			
			if (!string.IsNullOrEmpty(prev))
			{
				float.TryParse(prev, out work.prevValue);
			}

			if (!string.IsNullOrEmpty(next))
			{
				float.TryParse(next, out work.nextValue);
			}

			buildCharaParamUpWorkList.Add(work);
		}

        // Elemental rows use elemAtkUp indexes 1 to 3 only; the other indexes have no sprite and
        // are skipped.
        string[] spriteElemNameList = new string[]
        {
            string.Empty, "txt_att_flame", "txt_att_water", "txt_att_thunder", string.Empty, string.Empty,
        };

        // An info whose elemAtkUp has fewer than 6 entries contributes no elemental values, just
        // like a null info.
        string[] elemCurrent = Enumerable.Repeat(string.Empty, 6).ToArray();
        // 各パラメータの増分値を取り出し
        if (currentInfo != null && currentInfo.elemAtkUp.Count >= 6)
        {
            for (int i = 0; i < elemCurrent.Length; i++)
            {
                var currentElem = currentInfo.elemAtkUp[i];
                if (0f < currentElem)
                {
                    elemCurrent[i] = currentElem.ToString();
                }
            }
        }

        string[] elemPrev = Enumerable.Repeat(string.Empty, 6).ToArray();
        if (prevInfo != null && prevInfo.elemAtkUp.Count >= 6)
        {
            for (int i = 0; i < elemPrev.Length; i++)
            {
                var prevElem = prevInfo.elemAtkUp[i];
                if (0f < prevElem)
                {
                    elemPrev[i] = prevElem.ToString();
                }
            }
        }

        string[] elemNext = Enumerable.Repeat(string.Empty, 6).ToArray();
        if (nextInfo != null && nextInfo.elemAtkUp.Count >= 6)
        {
            for (int i = 0; i < elemNext.Length; i++)
            {
                var nextElem = nextInfo.elemAtkUp[i];
                if (0f < nextElem)
                {
                    elemNext[i] = nextElem.ToString();
                }
            }
        }

        string[] spriteTitleIconNameList = new string[]
        {
            string.Empty, "town_attr_icon_fire", "town_attr_icon_water", "town_attr_icon_thunder", string.Empty, string.Empty
        };


        for (int i = 0; i < 6; i++)
        {
            string spriteName = spriteElemNameList[i];

            string current = elemCurrent[i];
            string prev = elemPrev[i];
            string next = elemNext[i];
            
            if (string.IsNullOrEmpty(spriteName))
            {
                continue;
            }

            if (string.IsNullOrEmpty(current) && string.IsNullOrEmpty(prev) && string.IsNullOrEmpty(next))
            {
                continue;
            }

            // The title icon list has empty slots at the same indexes as the sprite list, so this
            // check passes whenever the sprite check above did.
            string spriteTitleIconName = spriteTitleIconNameList[i];
            if (string.IsNullOrEmpty(spriteTitleIconName))
            {
                continue;
            }

            BuildCharaParamUpWork work = new BuildCharaParamUpWork();
            work.statusUpType = BuildCharaParamUpWork.StatusUpType.Percent;
            work.spriteName = spriteName;
            work.titleIconName = spriteTitleIconName;

            if (!string.IsNullOrEmpty(current))
            {
                float.TryParse(current, out work.currentValue);
            }

            if (!string.IsNullOrEmpty(prev))
            {
                float.TryParse(prev, out work.prevValue);
            }

            if (!string.IsNullOrEmpty(next))
            {
                float.TryParse(next, out work.nextValue);
            }

            buildCharaParamUpWorkList.Add(work);
        }

		// Basic stat rows come first, then elemental rows, each group in index order.
		return buildCharaParamUpWorkList.ToArray();
	}

    /// <summary>
    /// 建物キャラパラメータ上昇有りかの確認
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static bool HasBuildCharacterStatusUp(BuildingModel.BuildingInfo info)
    {
        int count = GetCharacterStatusUpCount(info);
        // True when at least one basic stat or counted elemental entry is raised.
        if( count > 0 )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts each basic stat above 0, plus each positive elemAtkUp entry except indexes 4 and 5,
    /// so entries 0 to 3 and any from 6 onward count. info must not be null, while a null elemAtkUp
    /// adds nothing.
    /// </summary>
    public static int GetCharacterStatusUpCount(BuildingModel.BuildingInfo info)
    {
        int count = 0;
		if (0 < info.atkUp) { count++; }

		if (0 < info.agiUp) { count++; }
		if (0 < info.defUp) { count++; }

		if (0 < info.hitUp) { count++; }
		if (0 < info.hpUp ) { count++; }
        //--- SP
		if (0 < info.spUp ) { count++; }

        if (info.elemAtkUp != null)
        {
		    for ( int j = 0; j < info.elemAtkUp.Count; j++ )
		    {
                if (j == 4 || j == 5)
                {
                    continue;
                }
			    if ( info.elemAtkUp[j] > 0)
			    {
				    count++;
			    }
		    }
        }
        return count;
    }

}
