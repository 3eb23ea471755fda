/*
 * Holds one weapon's data on the client and derives display, asset and progression values from it.
 * WeaponModel itself has static helpers that build asset paths, pick a default weapon per weapon
 * type, copy skill details onto a record and swap one shader on a spawned model. The nested Param
 * class is the serializable weapon record: plain fields that are filled elsewhere, plus members
 * that turn them into sprite names, localized texts, passive skill lists, motion asset paths and
 * combine level and exp figures. Combine holds three custom skill slots and the shared exp that
 * the Param methods read against the combineLvExp table. DedicatedWeapon works out card stat
 * bonuses from percentages, and the remaining small types and enums hold supporting values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class WeaponModel : BaseModel
{
    /// <summary>
    /// The weapon record this model carries; none of the static helpers in WeaponModel read it.
    /// </summary>
    public WeaponModel.Param result;

    /// <summary>
    /// Builds a grade sprite name from a number zero-padded to two digits. For example, 7 gives
    /// "text_grade_07" and 12 gives "text_grade_12"; values above 99 keep all their digits.
    /// </summary>
    public static string GetSpriteEvaluationName(int value)
    {
        return "text_grade_" + value.ToString("D2");
    }

    public static string GetModelPath(int appearanceId, bool isSub = false)
    {
        // The D8 format pads the id to eight digits, so appearanceId 123 becomes "wep_00000123".
        // The sub variant adds "_sub" before the extension, giving "wep_00000123_sub.prefab".
        var path = string.Format("Weapon/Prefabs/wep_{0:D8}", appearanceId);
        if (isSub)
        {
            path += "_sub";
        }
        path += ".prefab";
        return path;
    }

    public static string GetImagePath(int appearanceId)
    {
        // Uses the same eight-digit padding as GetModelPath, so a weapon's thumbnail and prefab
        // share one base name, for example "wep_00000123.png".
        return string.Format("Weapon/ThumbnailTextures/wep_{0:D8}.png", appearanceId);
    }

    // 武器種ごとのデフォルト武器を取得する
    public static WeaponModel.Param GetDefaultWeapon(Refer.WeaponType weaponType)
    {
        // The list of default weapons comes from the global environment data, so GlobalDataManager
        // must be set up before this runs.
        var weapons = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons;
        // Weapon type values are treated as starting at 1, so value 3 maps to index 2. Values
        // outside the list are clamped: 0 or a negative value reads the first entry, and a value
        // past the end reads the last.
        int index = Mathf.Clamp((int)weaponType - 1, 0, weapons.Count - 1);
        return weapons[index];
    }

    // 武器スキルの詳細情報を反映する
    public static WeaponModel.Param AddDetails(WeaponModel.Param p, DeckUserCardDetailWeaponSkillModel.WeaponDetail detail)
    {
        // With no detail the record comes back untouched. Otherwise the same instance is changed
        // in place and returned, not a copy.
        if (detail == null) return p;

        // Copies the same eleven skill fields for each of slots 1 to 4. Names, numeric parameters
        // (wsNum), types and the advanced job level are not taken from the detail.
        p.wsId1 = detail.wsId1;
        p.wsCategory1 = detail.wsCategory1;
        p.wsSubcategory1 = detail.wsSubcategory1;
        p.wsDesc1 = detail.wsDesc1;
        p.wsSp1 = detail.wsSp1;
        p.wsSpType1 = detail.wsSpType1;
        p.wsRange1 = detail.wsRange1;
        p.wsCancel1 = detail.wsCancel1;
        p.wsRecast1 = detail.wsRecast1;
        p.wsHitFlg1 = detail.wsHitFlg1;
        p.wsTarget1 = detail.wsTarget1;

        p.wsId2 = detail.wsId2;
        p.wsCategory2 = detail.wsCategory2;
        p.wsSubcategory2 = detail.wsSubcategory2;
        p.wsDesc2 = detail.wsDesc2;
        p.wsSp2 = detail.wsSp2;
        p.wsSpType2 = detail.wsSpType2;
        p.wsRange2 = detail.wsRange2;
        p.wsCancel2 = detail.wsCancel2;
        p.wsRecast2 = detail.wsRecast2;
        p.wsHitFlg2 = detail.wsHitFlg2;
        p.wsTarget2 = detail.wsTarget2;

        // Slots 3 and 4 store their id as XorInt, unlike slots 1 and 2, so the value is cast on
        // assignment.
        p.wsId3 = (XorInt)detail.wsId3;
        p.wsCategory3 = detail.wsCategory3;
        p.wsSubcategory3 = detail.wsSubcategory3;
        p.wsDesc3 = detail.wsDesc3;
        p.wsSp3 = detail.wsSp3;
        p.wsSpType3 = detail.wsSpType3;
        p.wsRange3 = detail.wsRange3;
        p.wsCancel3 = detail.wsCancel3;
        p.wsRecast3 = detail.wsRecast3;
        p.wsHitFlg3 = detail.wsHitFlg3;
        p.wsTarget3 = detail.wsTarget3;

        p.wsId4 = (XorInt)detail.wsId4;
        p.wsCategory4 = detail.wsCategory4;
        p.wsSubcategory4 = detail.wsSubcategory4;
        p.wsDesc4 = detail.wsDesc4;
        p.wsSp4 = detail.wsSp4;
        p.wsSpType4 = detail.wsSpType4;
        p.wsRange4 = detail.wsRange4;
        p.wsCancel4 = detail.wsCancel4;
        p.wsRecast4 = detail.wsRecast4;
        p.wsHitFlg4 = detail.wsHitFlg4;
        p.wsTarget4 = detail.wsTarget4;
        return p;
    }

    // グローシェーダーをアウトラインシェーダーに差し替える
    public static void FixGlowShader(GameObject model)
    {
        // Does nothing for a destroyed or missing model, or when the CharacterManager singleton is
        // not valid, because that manager supplies the replacement shader.
        if (!model || !Singleton<CharacterManager>.IsValid()) return;

        // The true argument includes inactive children, so renderers on objects that are disabled
        // at the moment are also patched.
        foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>(true))
        {
            // Renderers that are destroyed or have no materials are skipped.
            if (!renderer || Util.Empty(renderer.sharedMaterials)) continue;

            // The count is read once from sharedMaterials, and the index is reused on
            // renderer.materials below, so both arrays are expected to line up slot for slot.
            for (int i = 0, count = Util.Size(renderer.sharedMaterials); i < count; i++)
            {
                Material material = renderer.sharedMaterials[i];
                if (!material || !material.shader) continue;

                // Matches only this exact shader name. Materials using any other shader are left
                // as they are.
                if (material.shader.name == "Custom/Outlined/Silhouetted Glow Ver2")
                {
                    // Writes through renderer.materials, which in Unity gives this renderer its
                    // own material instances. The shared material asset used by other objects
                    // keeps its original shader.
                    renderer.materials[i].shader = Singleton<CharacterManager>.I.outlineShader;
                }
            }
        }
    }
    
    /// <summary>
    /// The serializable record for one weapon. Raw fields come from data, and the properties and
    /// methods below derive ids, sprite names, texts, skill lists and combine progress from them.
    /// Four weapon skill slots each use a field set with the slot number as a suffix; wsNum fields
    /// carry two digits, parameter index then slot, so wsNum32 is parameter 3 of slot 2.
    /// </summary>
    [Serializable]
    public class Param
    {
        /// <summary>
        /// Prefix and extension that AddActionSkillMotionPath puts around each animation name to
        /// form a motion asset path.
        /// </summary>
        private const string motionPath = "Character/Animations/Player/";
        private const string motionExtention = ".anim";

        public int wId;
        public int rar;
        public int advancedJobLevel;
        public string tradeLimitDate;
        public int useType;                 // 取引専用(1)または素材専用(2)フラグ
        public int level;
        public int levelMax;
        public int cMoney;
        public int sMoney;
        public int eMoney;
        public int evolMax;
        public int evolve;                  // 装備している進化ステップ
        public string evolveName;
        public bool favorite;

        #region 武器詳細パラメータ
        public int abil;
        public int elem;
        public int elemAtk;
        public int knockBack;
        public int faint;
        public int stat;
        public int statLv;
        public int statGain;
        public int statVal1;
        public int statVal2;
        public int atk;
        public int def;
        public int hit;
        public int agi;
        // 武器スキル関連
        public int wsType1;
        public int wsId1;
        /// <summary>
        /// Category defaults to -1 in every slot, the same as the fifth and sixth numeric
        /// parameters, so an unfilled slot keeps -1 in these fields and 0 in the rest.
        /// </summary>
        public int wsCategory1 = -1;
        public int wsSubcategory1;      // 詳細分類
        public string wsName1;
        public string wsDesc1;
        public int wsDType1;
        public XorInt wsPType1;
        public XorInt wsNum11;
        public XorInt wsNum21;
        public XorInt wsNum31;
        public XorInt wsNum41;
        public XorInt wsNum51 = -1;
        public XorInt wsNum61 = -1;
        public string wsAddInfo11;
        public int wsSp1;
        public int wsSpType1;
        public float wsRange1;
        public int wsCancel1;
        public int wsRecast1;
        public int wsHitFlg1;
        public int wsTarget1;
        public int wsAdvancedJobLevel1;

        public int wsType2;
        public int wsId2;
        public int wsCategory2 = -1;
        public int wsSubcategory2;      // 詳細分類
        public string wsName2;
        public string wsDesc2;
        public int wsDType2;
        public XorInt wsPType2;
        public XorInt wsNum12;
        public XorInt wsNum22;
        public XorInt wsNum32;
        public XorInt wsNum42;
        public XorInt wsNum52 = -1;
        public XorInt wsNum62 = -1;
        public string wsAddInfo12;
        public int wsSp2;
        public int wsSpType2;
        public float wsRange2;
        public int wsCancel2;
        public int wsRecast2;
        public int wsHitFlg2;
        public int wsTarget2;
        public int wsAdvancedJobLevel2;

        public int wsType3;
        /// <summary>
        /// Slots 3 and 4 keep their id as XorInt, so comparisons such as the one in
        /// GetPassiveSkillList and the int casts in GetMotionPathInGame rely on XorInt's
        /// conversions.
        /// </summary>
        public XorInt wsId3;
        public int wsCategory3 = -1;
        public int wsSubcategory3;      // 詳細分類
        public string wsName3;
        public string wsDesc3;
        public int wsDType3;
        public XorInt wsPType3;
        public XorInt wsNum13;
        public XorInt wsNum23;
        public XorInt wsNum33;
        public XorInt wsNum43;
        public XorInt wsNum53 = -1;
        public XorInt wsNum63 = -1;
        public string wsAddInfo13;
        public int wsSp3;
        public int wsSpType3;
        public float wsRange3;
        public int wsCancel3;
        public int wsRecast3;
        public int wsHitFlg3;
        public int wsTarget3;
        public int wsAdvancedJobLevel3;

        public int wsType4;
        public XorInt wsId4;
        public int wsCategory4 = -1;
        public int wsSubcategory4;      // 詳細分類
        public string wsName4;
        public string wsDesc4;
        public int wsDType4;
        public XorInt wsPType4;
        public XorInt wsNum14;
        public XorInt wsNum24;
        public XorInt wsNum34;
        public XorInt wsNum44;
        public XorInt wsNum54 = -1;
        public XorInt wsNum64 = -1;
        public string wsAddInfo14;
        public int wsSp4;
        public int wsSpType4;
        public float wsRange4;
        public int wsCancel4;
        public int wsRecast4;
        public int wsHitFlg4;
        public int wsTarget4;
        public int wsAdvancedJobLevel4;
        #endregion

        /// <summary>
        /// The unique id is stored as a decimal string and starts as "0". UwId converts it to and
        /// from ulong, so it must stay text that ulong.Parse accepts.
        /// </summary>
        public string uwId = 0.ToString();
        public string name = string.Empty;
        /// <summary>
        /// -1 means no separate appearance; the appearanceId property then falls back to wId.
        /// </summary>
        public int awId = -1;
        public int appearanceCnt = 2;
        public int appearanceFlag = 1;
        public int isExcludeEnhance;        // 武器強化対象外フラグ.(1:対象外)
        public CardModel.Param.ExtendData extendData; // 武器スキル拡張データ
        public int tradeType;               // 取引区分(0:対象外、1:取引対象、2:交換対象)
        public DedicatedWeapon dedicatedWeapon; // 専用武器情報.
		/// <summary>
		/// Created up front so the Enhance properties and IsEnhanced can read it without a null
		/// check.
		/// </summary>
		public WeaponEnhanceParams weaponEnhanceParams = new WeaponEnhanceParams();
        public List<ChangeStatusData> changeList = new List<ChangeStatusData>();
        public List<ItemModel.Param> itemCost = new List<ItemModel.Param>();

        // == コンバインスキル系 ==
        public WeaponModel.Combine combine = new WeaponModel.Combine();
        public int combineCost;
        /// <summary>
        /// Used only to build the extend data path in GetExtendDataPath; -1 is its unset value.
        /// </summary>
        public int styleId = -1;

        public int giveExp;
        /// <summary>
        /// Unlike the other lists this one starts as null, so GetRequiredNumForTicketTrade checks
        /// its size through Util.Size.
        /// </summary>
        public List<RequiredItem> requiredItems;
        /// <summary>
        /// The table of combine level to exp needed. Every combine method below reads its levels
        /// and thresholds from this list.
        /// </summary>
        public List<CombineLvExp> combineLvExp = new List<CombineLvExp>();

        /// <summary>
        /// Any positive value counts as a present weapon; see IsPresent.
        /// </summary>
        public int isPresentWeapon;

        /// <summary>
        /// Effect ids and sound names played when the weapon appears. GetEffectIds and GetSeList
        /// return only the entries that are set.
        /// </summary>
        public class AppearanceEffects
        {
            public bool colorChange;
            public int start;
            public int loop;
            public int end;
            public string startSound;
            public string endSound;
        }
        public AppearanceEffects appearanceEffects = new AppearanceEffects();

        // 取引可否.
        public enum TradeType
        {
            NotCovered = 0,	// 対象外.
            IsTarget,       // 取引対象.
            IsExchanged,	// 交換対象.
        }

        // 専用区分
        public enum UseType
        {
            Default = 0,
            Trade,
            Material,
        }

        public Param()
        {
            // A new record starts with wId -1, so an unfilled record has weapon id -1, and with
            // awId also -1 its appearanceId is -1 as well.
            this.wId = -1;
        }

        /// <summary>
        /// Converts the string field both ways. Reading throws if uwId holds anything that is not
        /// an unsigned integer.
        /// </summary>
        public ulong UwId
        {
            set { uwId = value.ToString(); }
            get { return ulong.Parse(uwId); }
        }

        public int weaponId
        {
            set { wId = value; }
            get { return wId; }
        }

        public int rarity
        {
            set { rar = value; }
            get { return rar; }
        }

        public int attack
        {
            set { atk = value; }
            get { return atk; }
        }

        public int defense
        {
            set { def = value; }
            get { return def; }
        }

        /// <summary>
        /// Setting writes awId directly. Reading gives awId, or wId when awId is -1; for example
        /// wId 30125 with awId -1 gives appearance 30125.
        /// </summary>
        public int appearanceId
        {
            set { awId = value;}
            get {return (awId == -1) ? wId : awId;}
        }

        public Refer.WeaponType WeaponType
        {
            // The weapon type is the id divided by 10000 with integer division, so wId 30125 gives
            // type 3. The default wId of -1 gives 0.
            get { return (Refer.WeaponType)(wId / 10000); }
        }

        public Refer.WeaponAttribute WeaponAttribute
        {
            get { return (Refer.WeaponAttribute)abil; }
        }

        /// <summary>
        /// Returns the same value as WeaponAttribute, which is abil cast to the enum.
        /// </summary>
        public Refer.WeaponAttribute AttackType
        {
            get { return WeaponAttribute; }
        }

        public WeaponModel.Combine Combine
        {
            set { combine = value; }
            get { return combine; }
        }

        public int evolStep
        {
            // The last decimal digit of the id, so wId 30125 gives step 5.
            get { return wId % 10; }
        }

        /// <summary>
        /// 強化攻撃力.
        /// </summary>
        public int EnhanceAtk
        {
            get { return weaponEnhanceParams.atk.value; }
        }
        /// <summary>
        /// 強化防御力.
        /// </summary>
        public int EnhanceDef
        {
            get { return weaponEnhanceParams.def.value; }
        }

        /// <summary>
        /// 強化命中
        /// </summary>
        public int EnhanceHit
        {
            get { return weaponEnhanceParams.hit.value; }
        }

        /// <summary>
        /// 強化属性攻撃.
        /// </summary>
        public int EnhanceElemAtk
        {
            get { return weaponEnhanceParams.elemAtk.value; }
        }

        /// <summary>
        /// 強化除外武器か.
        /// </summary>
        public bool IsExcludeEnhance
        {
            // Only the exact value 1 excludes a weapon from enhancement; any other value,
            // including 2, does not.
            get { return isExcludeEnhance == 1; }
        }

        /// <summary>
        /// 強化済みか.
        /// </summary>
        public bool IsEnhanced
        {
            get { return weaponEnhanceParams.IsEnhanced; }
        }

        public List<int> GetEffectIds()
        {
            // Values of zero or less count as no effect, so the list holds zero to three ids in
            // start, loop, end order.
            List<int> ids = new List<int>(3);
            if (0 < this.appearanceEffects.start) ids.Add(this.appearanceEffects.start);
            if (0 < this.appearanceEffects.loop) ids.Add(this.appearanceEffects.loop);
            if (0 < this.appearanceEffects.end) ids.Add(this.appearanceEffects.end);
            return ids;
        }

        public List<string> GetSeList()
        {
            List<string> names = new List<string>(3);
            // Null and empty names are skipped. Only start and end sounds exist, so the list holds
            // zero to two names.
            if (!string.IsNullOrEmpty(this.appearanceEffects.startSound)) names.Add(this.appearanceEffects.startSound);
            if (!string.IsNullOrEmpty(this.appearanceEffects.endSound)) names.Add(this.appearanceEffects.endSound);
            return names;
        }

        public string GetExtendDataPath()
        {
            // For example, styleId 12 gives "Data/Weapon/exd_12.json". The unset value -1 still
            // gives a path, "exd_-1.json".
            return "Data/Weapon/exd_" + styleId + ".json";
        }

        public bool HasWewponSkill
        {
            get
            {
				// Combine slots are checked first. If the global combine feature is open, at least
				// one combine slot is open and combine slot 1 has a type, the weapon counts as
				// having a skill even when all four ws slots are empty.
				if (Singleton<GlobalDataManager>.I.isWeaponCombineOpen && this.Combine.IsOpenSlot && this.Combine.csType1 != 0)
				{
					return true;
				}
				// Otherwise any slot with a nonzero type is enough, whichever slot it is.
				if (wsType1 == 0 && wsType2 == 0 && wsType3 == 0 && wsType4 == 0)
				{
					return false;
				}
				return true;
			}
        }

        public int SkillCount
        {
            get
            {
                // 下から見る.
                if (wsType1 == 0) return 0;
                // Counts only the leading run of filled slots and stops at the first empty one.
                // With types 1, 0, 2, 0 the count is 1, even though slot 3 is filled.
                if (wsType2 == 0) return 1;
                if (wsType3 == 0) return 2;
                if (wsType4 == 0) return 3;
                return 4;
            }
        }

        public TradeType mTradeType
        {
            get
            {
                // Only 1 and 2 are recognized. Every other value, including negative ones, is
                // treated as NotCovered.
                switch (this.tradeType)
                {
                    case 1:
                        return TradeType.IsTarget;
                    case 2:
                        return TradeType.IsExchanged;
                    default:
                        break;
                }
                return TradeType.NotCovered;
            }
        }

        public bool IsValidDetail()
        {
            return true;    // とりあえず全部Trueにしておく.
        }

        // チケット交換に必要な数を取得
        public int GetRequiredNumForTicketTrade()
        {
            // With no list or an empty list this returns 0. Otherwise only the first required
            // item's count is used, and any further entries are ignored.
            if (Util.Size(requiredItems) <= 0) return 0;
            return requiredItems[0].num;
        }

        public bool IsPresent
        {
            get { return isPresentWeapon > 0; }
        }

        public CombineLvExp GetCombineLvExp(int lv)
        {
            // Returns the first non-null entry whose lv matches, so if levels repeat, the earlier
            // one wins.
            for (int i = 0; i < combineLvExp.Count; ++i)
            {
                if (combineLvExp[i] != null && combineLvExp[i].lv == lv)
                    return combineLvExp[i];
            }

            // A level not found in the table gives a fresh entry with lv and exp both 0. Callers
            // therefore read a missing level as needing 0 exp.
            CombineLvExp ret = new CombineLvExp();

            return ret;
        }

        // 次に登録される経験値を取得する
        public int GetAddExperiencePoint
        {
            get { return giveExp; }
        }

        // 現在のコンバインレベルを取得する
        public int GetCurrentCombineLv()
        {
            return GetExpectedCombineLv(GetCurrentCombineExp());
        }

        // 期待されるコンバインレベルを取得する
        public int GetExpectedCombineLv(int exp)
        {
            int lv = 0;
            // Checks every level from 1 to the maximum and keeps the highest one whose threshold
            // is met. With thresholds 100, 300 and 600, exp 350 gives level 2 and exp 50 gives 0.
            // A level missing from the table needs 0 exp, so it always counts as reached.
            for (int i = 1; i <= GetMaxCombineLv(); ++i)
            {
                if (exp >= GetRequiredCombineExp(i))
                    lv = i;
            }

            return lv;
        }

        // 現在の経験値を取得する
        public int GetCurrentCombineExp()
        {
            return combine.exp;
        }

        // 最大レベルを取得する
        public int GetMaxCombineLv()
        {
            int lv = 0;

            // Null entries are skipped. An empty table or one with only null entries gives 0.
            for (int i = 0; i < combineLvExp.Count; ++i)
            {
                CombineLvExp cle = combineLvExp[i];
                if (cle != null && cle.lv > lv)
                    lv = cle.lv;
            }

            return lv;
        }

        // 指定レベルになるのに必要な経験値を取得する.
        public int GetRequiredCombineExp(int lv)
        {
            // Level 0 and below need no exp; CalcCombineExpGaugeValue relies on this when it asks
            // for the level before level 1.
            if (lv <= 0) return 0;

            return GetCombineLvExp(lv).exp;
        }

        // コンバインレベルMAXになるのに必要な経験値
        public int GetTotalRequiredCombineExp()
        {
            // The threshold of the highest level in the table. With an empty table this is 0, so
            // IsMaxCombineLv then returns true.
            return GetRequiredCombineExp(GetMaxCombineLv());
        }

        // 次のコンバイングレード開放となる経験値を取得する
        public int GetNextCombineExp(int exp)
        {
            // Starts at the threshold for the maximum level and lowers it to the smallest table
            // threshold that is still above exp. With thresholds 100, 300 and 600, exp 150 gives
            // 300; exp 600 or more finds nothing higher and returns the total, 600.
            int ret = GetTotalRequiredCombineExp();

            int count = combineLvExp.Count;
            for (int i = 0; i < count; ++i)
            {
                // Unlike GetMaxCombineLv, this loop reads each entry without a null check, so
                // every table entry must be non-null here.
                int curExp = combineLvExp[i].exp;
                if (curExp > exp && curExp < ret)
                    ret = curExp;
            }

            return ret;
        }

        // 指定スロットが次grade解放するのに必要な経験値を取得する
        public int GetNextRequiredCombineExp(int slotIndex)
        {
            // Combine levels are spread across the three slots: each grade of slot 0 is followed
            // by the same grade of slots 1 and 2. A slot at grade g is upgraded by level g * 3 +
            // slotIndex + 1. For example, slot 1 at grade 2 needs level 8, and slot 0 at grade 0
            // needs level 1.
            int level = combine.GetSlotLv(slotIndex) * WeaponModel.Combine.SLOT_COUNT + slotIndex + 1;

            // Returns 0 when the needed level is past the table's maximum, meaning the slot has no
            // further grade.
            if (level > GetMaxCombineLv())
                return 0;

            return GetRequiredCombineExp(level);
        }

        public bool IsOpenSlot(int index)
        {
            // Only indexes 0, 1 and 2 exist; any other index counts as closed.
            if (index == 0) return combine.IsOpenSlot1;
            if (index == 1) return combine.IsOpenSlot2;
            if (index == 2) return combine.IsOpenSlot3;
            return false;
        }

        // コンバインレベルMAXか
        public bool IsMaxCombineLv()
        {
            return WillBeMaxCombineLv(0);
        }

        public bool WillBeMaxCombineLv(int addExp)
        {
            // addExp lets callers test a pending gain before it is applied; IsMaxCombineLv passes
            // 0.
            return GetCurrentCombineExp() + addExp >= GetTotalRequiredCombineExp();
        }

        /// <summary>
        /// Gives fill progress from 0 to 1 within the band between the previous level's threshold
        /// and targetLv's threshold.
        /// </summary>
        public float CalcCombineExpGaugeValue(int targetLv, int addExp = 0)
        {
            int exp = GetCurrentCombineExp() + addExp;
            int reqExp = GetRequiredCombineExp(targetLv);

            // At or above the target threshold the gauge is full, which also covers the case where
            // both thresholds are equal. Because of this, the division below only runs when reqExp
            // is greater than preReqExp.
            if (exp >= reqExp)
                return 1f;

            int preReqExp = GetRequiredCombineExp(targetLv - 1);

            if (exp < preReqExp)
                return 0f;

            // For example, thresholds 100 for level 1 and 300 for level 2, with exp 200 and
            // targetLv 2, give (200 - 100) / (300 - 100) = 0.5.
            return ((float)(exp - preReqExp)) / (float)(reqExp - preReqExp);
        }

        public string GetModelPath(bool isSub = false)
        {
            // Goes through appearanceId, so a weapon with its own appearance uses that model, not
            // the one for its weapon id.
            return WeaponModel.GetModelPath(appearanceId, isSub);
        }

        public string GetImagePath()
        {
            return WeaponModel.GetImagePath(appearanceId);
        }

        public string GetSpriteElmName()
        {
            // Advanced job level 0 uses the plain icon; any other level, including a negative one,
            // uses the advanced icon name with the level appended.
            if (this.advancedJobLevel == 0)
            {
                return GetSpriteElmName(WeaponType);
            }
            else
            {
                return GetAdvancedJobWeaponIconSpriteName(WeaponType, this.advancedJobLevel);
            }
        }

        public static string GetSpriteElmName(Refer.WeaponType type)
        {
            // Each weapon type has its own sprite, and any type not listed, such as 0, falls back
            // to the sword sprite.
            switch (type)
            {
                case Refer.WeaponType.Sword:
                    return "elm_swd";
                case Refer.WeaponType.Glove:
                    return "elm_glv";
                case Refer.WeaponType.Axe:
                    return "elm_axe";
                case Refer.WeaponType.Spear:
                    return "elm_lnc";
                case Refer.WeaponType.Bow:
                    return "elm_bow";
                case Refer.WeaponType.Rod:
                    return "elm_rod";
                case Refer.WeaponType.DoubleSword:
                    return "elm_wswd";
                case Refer.WeaponType.RiderLance:
                    return "elm_ride";
                case Refer.WeaponType.Orb:
                    return "elm_change";
                case Refer.WeaponType.Berserker:
                    return "elm_lswd";
                case Refer.WeaponType.RuneSaber:
                    return "elm_rune";
            }
            return "elm_swd";
        }

        public static string GetAdvancedJobWeaponIconSpriteName(Refer.WeaponType type, int advancedJobLevel)
        {
            // Same type-to-suffix mapping as GetSpriteElmName, with the level added; for example
            // Bow at level 2 gives "advanced_job_elm_bow_2". Unlisted types fall back to the sword
            // name.
            switch (type)
            {
                case Refer.WeaponType.Sword:
                    return string.Format("advanced_job_elm_swd_{0}", advancedJobLevel);
                case Refer.WeaponType.Axe:
                    return string.Format("advanced_job_elm_axe_{0}", advancedJobLevel);
                case Refer.WeaponType.Bow:
                    return string.Format("advanced_job_elm_bow_{0}", advancedJobLevel);
                case Refer.WeaponType.Rod:
                    return string.Format("advanced_job_elm_rod_{0}", advancedJobLevel);
                case Refer.WeaponType.Glove:
                    return string.Format("advanced_job_elm_glv_{0}", advancedJobLevel);
                case Refer.WeaponType.Spear:
                    return string.Format("advanced_job_elm_lnc_{0}", advancedJobLevel);
                case Refer.WeaponType.DoubleSword:
                    return string.Format("advanced_job_elm_wswd_{0}", advancedJobLevel);
                case Refer.WeaponType.RiderLance:
                    return string.Format("advanced_job_elm_ride_{0}", advancedJobLevel);
                case Refer.WeaponType.Orb:
                    return string.Format("advanced_job_elm_change_{0}", advancedJobLevel);
                case Refer.WeaponType.Berserker:
                    return string.Format("advanced_job_elm_lswd_{0}", advancedJobLevel);
                case Refer.WeaponType.RuneSaber:
                    return string.Format("advanced_job_elm_rune_{0}", advancedJobLevel);
            }
            return string.Format("advanced_job_elm_swd_{0}", advancedJobLevel);
        }

        public string GetRarityStarSpriteName(bool isLargeSize = false)
        {
            // The 00 format pads rarity to two digits, so rarity 3 gives "icn_raritystar_03", or
            // "icn_raritystar_m_03" for the large size.
            return (isLargeSize) ? string.Format("icn_raritystar_m_{0:00}", this.rar) :
                                   string.Format("icn_raritystar_{0:00}", this.rar);
        }
        public string GetRarityFrameSpriteName()
        {
            // Rarity 5 and up uses the rare frame; 4 and below, including 0, use the normal frame.
            return (rar > 4) ? "pl_weaponframe_rare" : "pl_weaponframe_normal";
        }

        public string GetSpriteElementName()
        {
            return GetSpriteElementName(elem);
        }

        public static string GetSpriteElementName(int value)
        {
            // Only the five listed elements have a label sprite; any other value gives an empty
            // string.
            switch (value)
            {
                case (int)Refer.ElementType.Fire:    return "txt_fire";
                case (int)Refer.ElementType.Water:   return "txt_water";
                case (int)Refer.ElementType.Thunder: return "txt_thunder";
                case (int)Refer.ElementType.Dark:    return "txt_dark";
                case (int)Refer.ElementType.Light:   return "txt_light";
            }
            return string.Empty;
        }

        public bool HasElementDamage()
        {
            return HasElementDamage(elem);
        }

        public static bool HasElementDamage(int value)
        {
            // Values 1 through 5 count as element damage, and 0, negative values and anything
            // above 5 do not.
            return (0 < value && value <= 5) ? true : false;
        }

        public string GetBadStatusLvText()
        {
            return GetBadStatusLvText(statLv);
        }

        public static string GetBadStatusLvText(int _statLv)
        {
			// Reads MessageManager without the IsValid check that GetBadStatusName uses, so the
			// manager must already exist.
			string lvString = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV);
			// The {1,2} format right-aligns the level in two characters, so level 3 becomes the Lv
			// message followed by " 3", while level 12 has no padding.
			return string.Format("{0}{1,2}", lvString, _statLv);
        }


        public string GetBadStatusName()
        {
            return GetBadStatusName(stat);
        }

        public static string GetBadStatusName(int value)
        {
            // With no message manager it returns an empty string instead of a localized text.
            if(!Singleton<MessageManager>.IsValid()) return string.Empty;
            switch (value)
            {
                case 1: return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_BURNING);
                case 2: return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_SLOWDOWN);
                case 3: return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_SHOCK);
                case 4: return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_POISON);
                case 5: return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_DARKNESS);
                case 6: return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_FREEZE);
                case 10: return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_DEVIL_FREEZE);
            }
            // Every unlisted code, including 0 and the codes that do have a sprite in
            // GetSpriteBadStatusName (7, 8 and 14), gets the "none" message.
            return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_NONE);
        }

        public string GetSpriteBadStatusName()
        {
            return GetSpriteBadStatusName(stat);
        }

        public static string GetSpriteBadStatusName(int value)
        {
            switch (value)
            {
                case 1: return "txt_burning";
                case 2: return "txt_slow";
                case 3: return "txt_shock";
                // Codes 4 and 7 share the poison sprite. Codes not listed, such as 9 or 0, give an
                // empty string.
                case 4: // Poison
                case 7:
                    return "txt_poison";
                case 5: return "txt_darkness";
                case 6: return "txt_freeze";
                case 8: return "txt_sleep";
                case 10: return "txt_devil_freeze";
                case 14: return "txt_infect";
            }
            return string.Empty;
        }

        public bool HasBadStatus()
        {
            return HasBadStatus(stat);
        }

        public static bool HasBadStatus(int value)
        {
            // Any positive status code counts as having a bad status, even one with no name or
            // sprite mapping.
            return (0 < value) ? true : false;
        }

        public List<string> GetMotionPathInGame()
        {
            List<string> motionPathList = new List<string> ();
            // Only slots whose type is 1, the ActionSkill value of SkillType, add motion paths;
            // passive and empty slots add nothing. Slots are added in order 1 to 4, and paths from
            // different slots are not deduplicated.
            if (wsType1 == 1)
                AddActionSkillMotionPath (wsId1, motionPathList);
            if (wsType2 == 1)
                AddActionSkillMotionPath (wsId2, motionPathList);
            if (wsType3 == 1)
                AddActionSkillMotionPath ((int)wsId3, motionPathList);
            if (wsType4 == 1)
                AddActionSkillMotionPath ((int)wsId4, motionPathList);
            return motionPathList;
        }

        public bool IsPowerUpByDedicatedWeapon(UnitModel.Param unit)
        {
            // Returns false when there is no dedicated weapon info, no unit or no card on the
            // unit.
            if (dedicatedWeapon == null) return false;
            if (unit == null) return false;
            if (unit.Card == null) return false;

            var dw = dedicatedWeapon;
            var c = unit.Card;
            // True if any one of the five stats is raised for this unit's card; each check also
            // requires the card id to match.
            if (dw.IsHpUp(c)) return true;
            if (dw.IsSpUp(c)) return true;
            if (dw.IsAtkUp(c)) return true;
            if (dw.IsDefUp(c)) return true;
            if (dw.IsHitUp(c)) return true;
            return false;
        }

        /// <summary>
        /// Adds the motion asset paths used by one action skill. For each of the skill's attack ids
        /// found in the attack table, it loads the action table, then adds the path of each action
        /// object's animation followed by the motion names that object returns. An id missing from
        /// the skill or attack table adds nothing.
        /// </summary>
        private void AddActionSkillMotionPath (int actionSkillId, List<string> list)
        {
            if (ActionSkillTable.Datas.ContainsKey(actionSkillId)) {
                var data = ActionSkillTable.Datas[actionSkillId];
                foreach (var id in data.attackIds) {
                    if (!AttackTable.Datas.ContainsKey(id))
                        continue;
                    
                    // LoadAction's result is used only if it is an ActionObjectTable. Any other
                    // result or null is skipped, and the tap actions below are still checked.
                    var actionTable = Singleton<CharacterManager>.I.LoadAction (AttackTable.Datas[id].actionId) as ActionObjectTable;
                    if (actionTable != null) {
                        foreach (var actionObject in actionTable.actionObjects) {
                            if (string.IsNullOrEmpty (actionObject.animeName))
                                continue;
                            // For example, animation name "atk01" becomes
                            // "Character/Animations/Player/atk01.anim".
                            list.Add(Param.motionPath + actionObject.animeName + Param.motionExtention);
                            var motions = actionObject.GetMotionNames (actionTable.orderingActionTable);
                            for(int i = 0; i < motions.Count; i++) {
                                list.Add(Param.motionPath + motions[i] + Param.motionExtention);
                            }
                        }
                    }

                    // Touchable skills also load the tap variants of each attack's action, named
                    // by the action id plus "_tap_" and the tap index, so index 0 of action 501 is
                    // "501_tap_0". Indexes run from 0 to TouchActionLength - 1.
                    if (data.Touchable) {
                        for (int i = 0; i < data.TouchActionLength; i++) {
                            var tapActionString = AttackTable.Datas[id].actionId + "_tap_" + i;
                            var tapActionTable = Singleton<CharacterManager>.I.LoadAction (tapActionString) as ActionObjectTable;
                            if (tapActionTable != null) {
                                foreach (var actionObject in tapActionTable.actionObjects) {
                                    if (string.IsNullOrEmpty (actionObject.animeName))
                                        continue;
                                    var path = Param.motionPath + actionObject.animeName + Param.motionExtention;
                                    // Only tap animation paths are checked for duplicates, against
                                    // everything in the list so far. A skipped duplicate also
                                    // skips its motion names, but motion names are otherwise added
                                    // even if they repeat.
                                    if(list.Contains(path))
                                        continue;
                                    list.Add(path);
                                    var motions = actionObject.GetMotionNames (tapActionTable.orderingActionTable);
                                    for(int j = 0; j < motions.Count; j++) {
                                        list.Add(Param.motionPath + motions[j] + Param.motionExtention);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public List<PassiveSkill> GetPassiveSkillList(PassiveSkill.TargetType skillTarget, int advancedJobLevel)
        {
            List<PassiveSkill> passiveSkills = new List<PassiveSkill>();
            passiveSkills.Clear();

            // A slot counts only when its id is -1 or higher, its type is PassiveSkill, its target
            // equals the requested target, and it needs an advanced job level no higher than the
            // one given. Matching slots are added in order 1 to 4.
            if (wsId1 > -1 && wsType1 == (int)WeaponModel.SkillType.PassiveSkill &&
                (int)skillTarget == wsTarget1 && wsAdvancedJobLevel1 <= advancedJobLevel) {
                passiveSkills.Add(new PassiveSkill(wsId1, wsCategory1, wsSubcategory1, wsName1, wsDesc1, wsPType1,
                     wsNum11, wsNum21, wsNum31, wsNum41, wsNum51, wsNum61,
                     wsAddInfo11, wsDType1, wsTarget1, wsAdvancedJobLevel1));
            }

            if (wsId2 > -1 && wsType2 == (int)WeaponModel.SkillType.PassiveSkill &&
                (int)skillTarget == wsTarget2 && wsAdvancedJobLevel2 <= advancedJobLevel) {
                passiveSkills.Add(new PassiveSkill(wsId2, wsCategory2, wsSubcategory2, wsName2, wsDesc2, wsPType2,
                     wsNum12, wsNum22, wsNum32, wsNum42, wsNum52, wsNum62,
                     wsAddInfo12, wsDType2, wsTarget2, wsAdvancedJobLevel2));
            }

            // wsId3 and wsId4 are XorInt, so this comparison goes through XorInt's conversion, and
            // the value is passed to PassiveSkill the same way.
            if (wsId3 > -1 && wsType3 == (int)WeaponModel.SkillType.PassiveSkill &&
                (int)skillTarget == wsTarget3 && wsAdvancedJobLevel3 <= advancedJobLevel) {
                passiveSkills.Add(new PassiveSkill(wsId3, wsCategory3, wsSubcategory3, wsName3, wsDesc3, wsPType3,
                     wsNum13, wsNum23, wsNum33, wsNum43, wsNum53, wsNum63,
                     wsAddInfo13, wsDType3, wsTarget3, wsAdvancedJobLevel3));
            }

            if (wsId4 > -1 && wsType4 == (int)WeaponModel.SkillType.PassiveSkill &&
                (int)skillTarget == wsTarget4 && wsAdvancedJobLevel4 <= advancedJobLevel) {
                passiveSkills.Add(new PassiveSkill(wsId4, wsCategory4, wsSubcategory4, wsName4, wsDesc4, wsPType4,
                     wsNum14, wsNum24, wsNum34, wsNum44, wsNum54, wsNum64,
                     wsAddInfo14, wsDType4, wsTarget4, wsAdvancedJobLevel4));
            }
            return passiveSkills;
        }

        public string GetLimitDateTextFull()
        {
            DateTime now = DateTime.Now;
            // DateTime.Parse throws if tradeLimitDate is null or not a date it can read, so
            // callers need a set limit date.
            DateTime limit = DateTime.Parse(tradeLimitDate);
            // Compares against local time. Reaching the limit exactly already counts as expired.
            bool exceed = !(now < limit);
            if (exceed)
                return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TRADE_LIMIT_OUT_LONG));

            string _str = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TRADE_LIMIT_LONG);
            // The raw tradeLimitDate text is inserted as {0}, not the parsed date, so the shown
            // format is whatever the data holds.
            return string.Format(_str, tradeLimitDate);
        }

        public string GetLimitDateTextShort()
        {
            DateTime now = DateTime.Now;
            // Same parse and expiry rule as GetLimitDateTextFull; only the message keys differ.
            DateTime limit = DateTime.Parse(tradeLimitDate);
            bool exceed = !(now < limit);
            if (exceed)
                return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TRADE_LIMIT_OUT_SHORT));

            string _str = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TRADE_LIMIT_SHORT);
            return string.Format(_str, tradeLimitDate);
        }

        public bool IsTradeOnlyWeapon()
        {
            // Matches UseType.Trade; IsMaterialOnlyWeapon matches UseType.Material.
            return (useType == 1);
        }

        public bool IsMaterialOnlyWeapon()
        {
            return (useType == 2);
        }

        public void ChangeJobForViewWeapon(WeaponModel.Param info)
        {
            // Copies only the fields that decide what is shown and loaded. Stats, skills and
            // combine data stay as they were.
            if (info == null) return;

            weaponId = info.weaponId;
            // Copies info's resolved appearanceId, so when info has no own appearance, this
            // record's awId is set to info's weapon id instead of -1.
            appearanceId = info.appearanceId;
            styleId = info.styleId;
            // The extendData reference is shared with info, not copied.
            extendData = info.extendData;
        }
    };

	/// <summary>
	/// 強化カテゴリ.
	/// </summary>
	public enum WeaponEnhanceCategory
	{
		/// <summary>
		/// Enhance categories from 0 to 3. Max and CategoryNum both equal 4, the number of
		/// categories, and the other extra names are aliases with the same values as the main ones.
		/// </summary>
		Attack = 0,	//攻撃.
		Defence = 1, //防御.
		Hit = 2, //命中.
		Element = 3, //属性.
		Max,
		Defense = Defence,
		Critical = Hit,
		ElementAttack = Element,
		CategoryNum = Max,
	}

	public class WeaponEnhanceParams
	{
		/// <summary>
		/// One enhanced stat: its rank, which defaults to 3, and the value that the Enhance
		/// properties on Param return, which defaults to 0.
		/// </summary>
		public class Param
		{
			//強化段階.
			public int rank = 3;//強化段階.

			public int value;//効果値
		}

		//攻撃力.
		public Param atk = new Param();
		//防御力.
		public Param def = new Param();
		//命中力.
		public Param hit = new Param();
		//属性攻撃力.
		public Param elemAtk = new Param();

        // 何かしら強化してるか
        public bool IsEnhanced
        {
            get
            {
                // Any nonzero value counts as enhanced, including a negative one; all four at 0
                // count as not enhanced.
                if (atk.value == 0 && def.value == 0 && hit.value == 0 && elemAtk.value == 0)
                    return false;
                return true;
            }
        }
	}

    /// <summary>
    /// Stat bonuses that apply when this weapon is used by one card, stored as percentages. Is*Up
    /// checks whether a stat is raised for a card, and Expected* gives the resulting stat.
    /// </summary>
    public class DedicatedWeapon
    {
        public int cardId;
        public XorInt hpUpPercent = 0;
        public XorInt spUpPercent = 0;
        public XorInt atkUpPercent = 0;
        public XorInt defUpPercent = 0;
        public XorInt hitUpPercent = 0;

        public bool IsHpUp(CardModel.Param card)
        {
            if (!Verify(card)) return false;
            // Requires the card and its dedicated weapon data, a matching card id and a positive
            // percentage; a percentage of 0 or less never counts as raised.
            return (card.cardId == cardId && (int)hpUpPercent > 0);
        }

        public bool IsSpUp(CardModel.Param card)
        {
            if (!Verify(card)) return false;
            return (card.cardId == cardId && (int)spUpPercent > 0);
        }

        public bool IsAtkUp(CardModel.Param card)
        {
            if (!Verify(card)) return false;
            return (card.cardId == cardId && (int)atkUpPercent > 0);
        }

        public bool IsDefUp(CardModel.Param card)
        {
            if (!Verify(card)) return false;
            return (card.cardId == cardId && (int)defUpPercent > 0);
        }

        public bool IsHitUp(CardModel.Param card)
        {
            if (!Verify(card)) return false;
            return (card.cardId == cardId && (int)hitUpPercent > 0);
        }

        public int ExpectedHp(CardModel.Param card)
        {
            // Without dedicated weapon data on the card, the card's own hp is used. With the data
            // but no bonus, the card's dedicated weapon hp is used unchanged. Otherwise that value
            // is raised by the percentage.
            if (!Verify(card)) return card.hp;
            if (!IsHpUp(card)) return card.dedicatedWeapon.hp;
            return Adjust((int)card.dedicatedWeapon.hp, hpUpPercent);
        }

        public int ExpectedSp(CardModel.Param card)
        {
            if (!Verify(card)) return card.sp;
            if (!IsSpUp(card)) return card.dedicatedWeapon.sp;
            return Adjust((int)card.dedicatedWeapon.sp, spUpPercent);
        }

        public int ExpectedAtk(CardModel.Param card)
        {
            if (!Verify(card)) return card.atk;
            if (!IsAtkUp(card)) return card.dedicatedWeapon.atk;
            return Adjust((int)card.dedicatedWeapon.atk, atkUpPercent);
        }

        public int ExpectedDef(CardModel.Param card)
        {
            if (!Verify(card)) return card.def;
            if (!IsDefUp(card)) return card.dedicatedWeapon.def;
            return Adjust((int)card.dedicatedWeapon.def, defUpPercent);
        }

        public int ExpectedHit(CardModel.Param card)
        {
            if (!Verify(card)) return card.hit;
            if (!IsHitUp(card)) return card.dedicatedWeapon.hit;
            return Adjust((int)card.dedicatedWeapon.hit, hitUpPercent);
        }

        private bool Verify(CardModel.Param card)
        {
            // A card without dedicated weapon data fails this check, so the Is*Up methods return
            // false and the Expected* methods fall back to the card's own stat.
            if (card == null || card.dedicatedWeapon == null) return false;
            return true;
        }

        private int Adjust(int val, int percent)
        {
            // val times (100 + percent) is calculated as an int before dividing by 100, then
            // rounded down. For example, 250 at 15 percent gives 28750 / 100 = 287.5, which
            // becomes 287.
            return (int)Mathf.Floor(val * (100 + percent) / 100f);
        }
    }

    /// <summary>
    /// One entry of changeList, pairing a weapon id with an element.
    /// </summary>
    public class ChangeStatusData
    {
        public int wId;
        public int elem;
    }

    /// <summary>
    /// One required item with its count; GetRequiredNumForTicketTrade reads only the first entry's
    /// num.
    /// </summary>
    public class RequiredItem
    {
        public int id;
        public int num;
    }

    /// <summary>
    /// One row of the combine table: the total exp needed to reach level lv. A missing row is read
    /// as 0 exp.
    /// </summary>
    [Serializable]
    public class CombineLvExp
    {
        public int lv;
        public int exp;
    }

    /// <summary>
    /// The weapon's three custom skill slots and shared combine exp. Each slot has its own field
    /// set with the slot number as a suffix; csStatus gives the slot's grade, where above 0 means
    /// open, and csLock gives its lock state.
    /// </summary>
    [Serializable]
    public class Combine
    {
        #region === カスタムスキル ===

        public enum CustomSkillStatus
        {
            NotAble = 0,                // 開放不可
            Release,                    // 開放
        }

        #endregion

         #region === スキルパラメータ ===

        /// <summary>
        /// Read as the slot's grade by GetSlotLv and as open or closed by IsOpenSlot1; a value
        /// above 0 means open.
        /// </summary>
        public int csStatus1;
        public int csType1;
        public int csId1;
        public int csCategory1;
        public int csSubcategory1;
        public string csName1;
        public string csDesc1;
        public int csDType1;
        public int csTarget1;
        public int csAdvancedJobLevel1;
        /// <summary>
        /// Compared with CustomSkillLockStatus; only the value equal to Locked counts as locked.
        /// </summary>
        public int csLock1;
        public XorInt csPType1;
        public XorInt csNum11;
        public XorInt csNum21;
        public XorInt csNum31;
        public XorInt csNum41;
        public XorInt csNum51 = -1;
        public XorInt csNum61 = -1;
        public string csAddInfo11;
        public int csSp1;
        public int csSpType1;
        public float csRange1;
        public int csCancel1;
        public int csRecast1;
        public int csHitFlg1;

        public int csStatus2;
        public int csType2;
        public int csId2;
        public int csCategory2;
        public int csSubcategory2;
        public string csName2;
        public string csDesc2;
        public int csDType2;
        public int csTarget2;
        public int csAdvancedJobLevel2;
        public int csLock2;
        public XorInt csPType2;
        public XorInt csNum12;
        public XorInt csNum22;
        public XorInt csNum32;
        public XorInt csNum42;
        public XorInt csNum52 = -1;
        public XorInt csNum62 = -1;
        public string csAddInfo12;
        public int csSp2;
        public int csSpType2;
        public float csRange2;
        public int csCancel2;
        public int csRecast2;
        public int csHitFlg2;

        public int csStatus3;
        public int csType3;
        public int csId3;
        public int csCategory3;
        public int csSubcategory3;
        public string csName3;
        public string csDesc3;
        public int csDType3;
        public int csTarget3;
        public int csAdvancedJobLevel3;
        public int csLock3;
        public XorInt csPType3;
        public XorInt csNum13;
        public XorInt csNum23;
        public XorInt csNum33;
        public XorInt csNum43;
        public XorInt csNum53 = -1;
        public XorInt csNum63 = -1;
        public string csAddInfo13;
        public int csSp3;
        public int csSpType3;
        public float csRange3;
        public int csCancel3;
        public int csRecast3;
        public int csHitFlg3;

        #endregion

        #region === カスタムスキルの何段階目か / 経験値 ===

        /// <summary>
        /// The combine exp shared by all slots; Param.GetCurrentCombineExp reads it, and the level
        /// and gauge math compares it against the combineLvExp table.
        /// </summary>
        public int exp;

        /// <summary>
        /// Number of custom skill slots. It is used in the slot-to-level formula in
        /// Param.GetNextRequiredCombineExp and as the loop bound for the lock methods.
        /// </summary>
        public readonly static int SLOT_COUNT = 3;
        private static int[] s_SlotIndices = new int[] { 0, 1, 2 };

        // 適切なカスタムスキルのグレードを得るために名前からサーチする為のMAP
        static Dictionary<string, Func<Combine, object>> s_ParamMap;
        /// <summary>
        /// Maps each field name with its slot suffix to a getter, so GetParam can choose a slot's
        /// field by index instead of branching. Values are boxed as object, so XorInt fields come
        /// back as XorInt, not int.
        /// </summary>
        static void InitParamMap()
        {
            var map = new Dictionary<string, Func<Combine, object>>();
            map.Add("csStatus1", x => x.csStatus1);
            map.Add("csType1", x => x.csType1);
            map.Add("csId1", x => x.csId1);
            map.Add("csCategory1", x => x.csCategory1);
            map.Add("csSubcategory1", x => x.csSubcategory1);
            map.Add("csName1", x => x.csName1);
            map.Add("csDesc1", x => x.csDesc1);
            map.Add("csDType1", x => x.csDType1);
            map.Add("csTarget1", x => x.csTarget1);
            map.Add("csAdvancedJobLevel1", x => x.csAdvancedJobLevel1);
            map.Add("csLock1", x => x.csLock1);
            map.Add("csPType1", x => x.csPType1);
            map.Add("csNum11", x => x.csNum11);
            map.Add("csNum21", x => x.csNum21);
            map.Add("csNum31", x => x.csNum31);
            map.Add("csNum41", x => x.csNum41);
            map.Add("csNum51", x => x.csNum51);
            map.Add("csNum61", x => x.csNum61);
            map.Add("csAddInfo11", x => x.csAddInfo11);
            map.Add("csSp1", x => x.csSp1);
            map.Add("csSpType1", x => x.csSpType1);
            map.Add("csRange1", x => x.csRange1);
            map.Add("csCancel1", x => x.csCancel1);
            map.Add("csRecast1", x => x.csRecast1);
            map.Add("csHitFlg1", x => x.csHitFlg1);

            map.Add("csStatus2", x => x.csStatus2);
            map.Add("csType2", x => x.csType2);
            map.Add("csId2", x => x.csId2);
            map.Add("csCategory2", x => x.csCategory2);
            map.Add("csSubcategory2", x => x.csSubcategory2);
            map.Add("csName2", x => x.csName2);
            map.Add("csDesc2", x => x.csDesc2);
            map.Add("csDType2", x => x.csDType2);
            map.Add("csTarget2", x => x.csTarget2);
            map.Add("csAdvancedJobLevel2", x => x.csAdvancedJobLevel2);
            map.Add("csLock2", x => x.csLock2);
            map.Add("csPType2", x => x.csPType2);
            map.Add("csNum12", x => x.csNum12);
            map.Add("csNum22", x => x.csNum22);
            map.Add("csNum32", x => x.csNum32);
            map.Add("csNum42", x => x.csNum42);
            map.Add("csNum52", x => x.csNum52);
            map.Add("csNum62", x => x.csNum62);
            map.Add("csAddInfo12", x => x.csAddInfo12);
            map.Add("csSp2", x => x.csSp2);
            map.Add("csSpType2", x => x.csSpType2);
            map.Add("csRange2", x => x.csRange2);
            map.Add("csCancel2", x => x.csCancel2);
            map.Add("csRecast2", x => x.csRecast2);
            map.Add("csHitFlg2", x => x.csHitFlg2);

            map.Add("csStatus3", x => x.csStatus3);
            map.Add("csType3", x => x.csType3);
            map.Add("csId3", x => x.csId3);
            map.Add("csCategory3", x => x.csCategory3);
            map.Add("csSubcategory3", x => x.csSubcategory3);
            map.Add("csName3", x => x.csName3);
            map.Add("csDesc3", x => x.csDesc3);
            map.Add("csDType3", x => x.csDType3);
            map.Add("csTarget3", x => x.csTarget3);
            map.Add("csAdvancedJobLevel3", x => x.csAdvancedJobLevel3);
            map.Add("csLock3", x => x.csLock3);
            map.Add("csPType3", x => x.csPType3);
            map.Add("csNum13", x => x.csNum13);
            map.Add("csNum23", x => x.csNum23);
            map.Add("csNum33", x => x.csNum33);
            map.Add("csNum43", x => x.csNum43);
            map.Add("csNum53", x => x.csNum53);
            map.Add("csNum63", x => x.csNum63);
            map.Add("csAddInfo13", x => x.csAddInfo13);
            map.Add("csSp3", x => x.csSp3);
            map.Add("csSpType3", x => x.csSpType3);
            map.Add("csRange3", x => x.csRange3);
            map.Add("csCancel3", x => x.csCancel3);
            map.Add("csRecast3", x => x.csRecast3);
            map.Add("csHitFlg3", x => x.csHitFlg3);
            s_ParamMap = map;
        }
        object GetParam(string name, int slotIndex)
        {
            // The map is built on the first call and reused after that.
            if (s_ParamMap == null) InitParamMap();
            // Slot indexes start at 0 and name suffixes at 1, so "csStatus" with index 0 reads
            // csStatus1. An unknown name or an index outside 0 to 2 throws KeyNotFoundException.
            return s_ParamMap[name + (slotIndex + 1)](this);
        }

        // カスタムスキルのスロット解放状況
        public bool IsOpenSlot1 { get { return csStatus1 > 0; } }
        public bool IsOpenSlot2 { get { return csStatus2 > 0; } }
        public bool IsOpenSlot3 { get { return csStatus3 > 0; } }

        // 1つでも開放されてるかどうか
        public bool IsOpenSlot
        {
            get { return IsOpenSlot1 || IsOpenSlot2 || IsOpenSlot3; }
        }

        // 全てのスロットが開放されてるかどうか
        public bool IsAllOpenSlot
        {
            get { return IsOpenSlot1 && IsOpenSlot2 && IsOpenSlot3; }
        }

        public int GetSlotLv(int slotIndex)
        {
            // The (int) unboxing works because csStatus fields are int; a name that maps to an
            // XorInt field would fail this cast.
            return (int)GetParam("csStatus", slotIndex);
        }

        /// <summary>
        /// ロック状態をパターンで取得する
        /// </summary>
        public byte GetLockPattern()
        {
            byte byteLockPattern = 0;
            for (int i = 0; i < SLOT_COUNT; ++i)
            {
                if (IsLocked(i))
                {
                    // Sets bit i for each locked slot i, so slots 0 and 2 locked give binary 101,
                    // which is 5.
                    byteLockPattern |= (byte)(1 << i);
                }
            }
            return byteLockPattern;
        }

        /// <summary>
        /// カスタムスキルのロック状態を取得
        /// </summary>
        public CustomSkillLockStatus GetLockStatus(int slotIndex)
        {
            // The raw lock value is cast to the enum without checking it, so a value other than 0
            // or 1 gives an enum value that has no name.
            return (CustomSkillLockStatus)(int)GetParam("csLock", slotIndex);
        }

        /// <summary>
        /// カスタムスキルがロック中かどうか
        /// </summary>
        public bool IsLocked(int slotIndex)
        {
            return (int)GetParam("csLock", slotIndex) == (int)CustomSkillLockStatus.Locked;
        }

        public int GetLockedCount()
        {
            int count = 0;
            for (int i = 0; i < SLOT_COUNT; ++i)
            {
                if (IsLocked(i)) count += 1;
            }
            return count;
        }

        /// <summary>
        /// パッシブスキルリスト取得
        /// </summary>
        public List<PassiveSkill> GetPassiveSkillList(PassiveSkill.TargetType skillTarget, int advancedJobLevel)
        {
            List<PassiveSkill> passiveSkills = new List<PassiveSkill>();
            passiveSkills.Clear();

            // Uses the same filter as Param.GetPassiveSkillList: id -1 or higher, PassiveSkill
            // type, matching target and an allowed job level. It does not check csStatus or
            // csLock. Slots are added in order 1 to 3.
            if (csId1 > -1 && csType1 == (int)WeaponModel.SkillType.PassiveSkill &&
                (int)skillTarget == csTarget1 && csAdvancedJobLevel1 <= advancedJobLevel)
            {
                passiveSkills.Add(new PassiveSkill(csId1, csCategory1, csSubcategory1, csName1, csDesc1, csPType1,
                     csNum11, csNum21, csNum31, csNum41, csNum51, csNum61,
                     csAddInfo11, csDType1, csTarget1, csAdvancedJobLevel1));
            }
            if (csId2 > -1 && csType2 == (int)WeaponModel.SkillType.PassiveSkill &&
                (int)skillTarget == csTarget2 && csAdvancedJobLevel2 <= advancedJobLevel)
            {
                passiveSkills.Add(new PassiveSkill(csId2, csCategory2, csSubcategory2, csName2, csDesc2, csPType2,
                     csNum12, csNum22, csNum32, csNum42, csNum52, csNum62,
                     csAddInfo12, csDType2, csTarget2, csAdvancedJobLevel2));
            }
            if (csId3 > -1 && csType3 == (int)WeaponModel.SkillType.PassiveSkill &&
                (int)skillTarget == csTarget3 && csAdvancedJobLevel3 <= advancedJobLevel)
            {
                passiveSkills.Add(new PassiveSkill(csId3, csCategory3, csSubcategory3, csName3, csDesc3, csPType3,
                     csNum13, csNum23, csNum33, csNum43, csNum53, csNum63,
                     csAddInfo13, csDType3, csTarget3, csAdvancedJobLevel3));
            }
            return passiveSkills;
        }

        #endregion
    }

    public enum CustomSkillLockStatus
    {
        Lockable = 0,               // ロック設定可
        Locked,                     // ロック中
    }

    /// <summary>
    /// 武器スキルの種類
    /// </summary>
    public enum SkillType
    {
        /// <summary>
        /// Weapon skill slot types. Param compares wsType and csType against these values;
        /// GetMotionPathInGame uses the literal 1, which equals ActionSkill.
        /// </summary>
        None = 0,
        ActionSkill,        /* 武器の技 */
        PassiveSkill,       /* 武器の技(パッシブスキル) */
    }
    
}
