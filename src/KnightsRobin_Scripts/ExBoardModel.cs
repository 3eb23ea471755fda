/*
 * Models one EX soul board as a Param read from the server, and a UnitExBoardModel that holds up
 * to four of them in slots. Param keeps ids as numeric strings that are parsed on each property
 * read. It exposes stats through int properties over XorInt fields and builds a PassiveSkill from
 * its fs1 fields. UnitExBoardModel sums stats and cost over occupied slots. It also gathers
 * passive skills, filtered by advanced job level and, for party lists, by target.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// EXソウルボード。
/// </summary>
public class ExBoardModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int fId;

		/// <summary>
		/// The invalid unique id is the string "0"; UfId parses ufId with ulong.Parse, so a
		/// non-numeric string throws when it is read.
		/// </summary>
		public static readonly string INVALID_UNIQUE_ID = 0.ToString();
		public string ufId = INVALID_UNIQUE_ID;
		public ulong UfId
		{
			get { return ulong.Parse(ufId); }
			set { this.ufId = value.ToString(); }
		}
		/// <summary>
		/// isEquip is true for any nonzero EqUcId, so the default "0" means not equipped.
		/// </summary>
		public string eqUcId = 0.ToString();
		public ulong EqUcId
		{
			get { return ulong.Parse(eqUcId); }
			set { this.eqUcId = value.ToString(); }
		}

		public string name = string.Empty;
		public string modelId = 0.ToString();
		public int ModelId
		{
			get { return int.Parse(modelId); }
			set { this.modelId = value.ToString(); }
		}
		
		public string ef1 = 0.ToString();
		public int LvMaxStartEffect
		{
			get { return int.Parse(ef1); }
		}

		public string ef2 = 0.ToString();
		public int LvMaxLoopEffect
		{
			get { return int.Parse(ef2); }
		}
		
		public int size = 1;
		public int Size
		{
			// Non-positive sizes read as 1, e.g. size 0 or -3 gives Size 1.
			get { return (size <= 0) ? 1 : size; }
		}
		public int rar;

		public int cost;
		public int lv;
		public int favorite;

		public XorInt hp;
		public XorInt sp;
		public XorInt atk;
		public XorInt def;
		public XorInt hit;
		public XorInt agi;

		/// <summary>
		/// fs1Id defaults to -1, so HasSkill stays false until the server supplies a positive id.
		/// </summary>
		public XorInt fs1Id = (XorInt)(-1);
		public XorInt fs1Category = (XorInt)(-1);
		public string fs1Name;
		public string fs1Desc;
		public XorInt fs1Type;

		public XorInt fs1PType;

		public XorInt fs1Target;

		public XorInt fs1Subcategory;
		public XorInt fs1Num1;
		public XorInt fs1Num2;
		public XorInt fs1Num3;
		public XorInt fs1Num4;
		public string fs1AddInfo1;

		public XorInt fs1DType = (XorInt)(0);
		public XorInt fs1AdvancedJobLevel;

		public XorInt fs1Num5 = (XorInt)(-1);
		public XorInt fs1Num6 = (XorInt)(-1);
		public string fs1NotOpenName = string.Empty;

		public bool isEquip { get { return EqUcId == 0ul ? false : true; } }

		/// <summary>
		/// The constructor sets fId to -1, so boardId reads -1 on a freshly built Param.
		/// </summary>
		public Param(){ fId = -1; }
		public bool IsValidDetail()
		{
			return true;
		}
		
		/// <summary>
		/// EX装備ID
		/// </summary>
		public int boardId
		{
			get { return fId; }
			set { fId = value; }
		}
		
		public int rarity
		{
			get { return rar; }
			set { rar = value; }
		}
		public int addhp
		{
			// The add* properties are int views over the XorInt stat fields; UnitExBoardModel sums
			// them into its totals.
			get { return (int)hp; }
			set { hp = (XorInt)value; }
		}
		public int addsp
		{
			get { return (int)sp; }
			set { sp = (XorInt)value; }
		}
		public int addatk
		{
			get { return (int)atk; }
			set { atk = (XorInt)value; }
		}
		public int adddef
		{
			get { return (int)def; }
			set { def = (XorInt)value; }
		}
		public int addhit
		{
			get { return (int)hit; }
			set { hit = (XorInt)value; }
		}
		public int addagi
		{
			get { return (int)agi; }
			set { agi = (XorInt)value; }
		}

		public bool HasSkill { get { return fs1Id > 0; } }
		/// <summary>
		/// Target 0 marks a party skill and target 1 an auto skill; GetExBoardPassiveSkill maps
		/// target 0 to TargetType.All and every other value to Own.
		/// </summary>
		public bool HasPartySkill { get { return fs1Id > 0 && fs1Target == 0; } }
		public bool HasAutoSkill { get { return fs1Id > 0 && fs1Target == 1; } }

		/// <summary>
		/// IMAゲット
		/// </summary>
		public string GetImagePath()
		{
			// modelId is parsed on each call, so a non-numeric modelId throws here.
			return ExBoardModel.GetImagePath(int.Parse(modelId));
		}
		
		/// <summary>
		/// サムネゲット
		/// </summary>
		public string GetThumbnailPath()
		{
			return ExBoardModel.GetThumbnailPath(int.Parse(modelId));
		}
		
		/// <summary>
		/// サムネゲットL
		/// </summary>
		public string GetLSizeThumbnailPath()
		{
			return ExBoardModel.GetLSizeThumbnailPath(int.Parse(modelId));
		}
		
		/// <summary>
		/// スキルゲット
		/// </summary>
		public PassiveSkill GetExBoardPassiveSkill()
		{
			return ExBoardModel.GetExBoardPassiveSkill(this);
		}
		
		/// <summary>
		/// 星スプライトゲット
		/// </summary>
		public string GetRarityStarSpriteName(bool isLargeSize = false)
		{
			// Rarity is padded to two digits: rarity 5 gives icn_raritystar_05, or
			// icn_raritystar_m_05 when isLargeSize is set.
			return isLargeSize ? string.Format("icn_raritystar_m_{0:00}", rarity) : string.Format("icn_raritystar_{0:00}", rarity);
		}

		/// <summary>
		/// スプライトゲット
		/// </summary>
		public string GetRarityFrameSpriteName()
		{
			// EXボードのノーマル・レアの判定は「rarity<=4: ノーマル」
			return rarity <= 4 ? "pl_weaponframe_normal" : "pl_weaponframe_rare";
		}
	}

	public Param result;

	/// <summary>
	/// 静的パスゲッター　IMA
	/// </summary>
	public static string GetExSoulBoardPath()
	{
		// D8 pads the fixed 0 to eight digits, giving ExSoulBoard/Images/exb_00000000.png.
		return string.Format("ExSoulBoard/Images/exb_{0:D8}.png", 0);
	}
	
	/// <summary>
	/// 静的パスゲッター BG
	/// </summary>
	public static string GetExSoulBoardBgPath()
	{
		return "ExSoulBoard/Images/exb_bg.png";
	}
	
	/// <summary>
	/// 静的パスゲッター LOCK
	/// </summary>
	public static string GetExSSoulBoardLockPath()
	{
		return "ExSoulBoard/Images/exb_lock.png";
	}
	
	/// <summary>
	/// 静的パスゲッター SELECT
	/// </summary>
	public static string GetExSoulBoardSelectPath()
	{
		return "ExSoulBoard/Images/exb_lockAdd.png";
	}

	/// <summary>
	/// パスゲッター IMA
	/// </summary>
	public static string GetImagePath(int boardId)
	{
		// Unlike the fixed path above, the id is not padded: boardId 12 gives
		// ExSoulBoard/Images/exb_12.png.
		return string.Format("ExSoulBoard/Images/exb_{0}.png", boardId);
	}

	/// <summary>
	/// パスゲッター THUMB
	/// </summary>
	public static string GetThumbnailPath(int boardId)
	{
		return string.Format("ExSoulBoard/ThumbnailTextures/exb_{0}.png", boardId);
	}
	
	/// <summary>
	/// パスゲッター THUMB L
	/// </summary>
	public static string GetLSizeThumbnailPath(int boardId)
	{
		return string.Format("ExSoulBoard/ThumbnailTextures/exb_{0}_l.png", boardId);
	}
	
	public static PassiveSkill GetExBoardPassiveSkill(ExBoardModel.Param exboard)
	{
		// A PassiveSkill is built only for a non-null board with a positive fs1Id and fs1Type 2;
		// any other board yields null, which the list builders below skip.
		if (exboard != null && exboard.HasSkill && exboard.fs1Type == 2) {
			
			var tType = PassiveSkill.TargetType.Own;
			// Target 0 becomes All and any other value becomes Own; the result is passed as an int
			// alongside the raw fs1 fields.
			if (exboard.fs1Target.value == 0) {
				tType = PassiveSkill.TargetType.All;
			}

			PassiveSkill passiveSkill = null;
			passiveSkill = new PassiveSkill( // 返却
				exboard.fs1Id,
				exboard.fs1Category,
				exboard.fs1Subcategory,
				exboard.fs1Name,
				exboard.fs1Desc,
				exboard.fs1PType,
				exboard.fs1Num1,
				exboard.fs1Num2,
				exboard.fs1Num3,
				exboard.fs1Num4,
				exboard.fs1Num5,
				exboard.fs1Num6,
				exboard.fs1AddInfo1,
				exboard.fs1DType,
				(int)tType,
				exboard.fs1AdvancedJobLevel
				);				
			return passiveSkill;
		}
		return null;
	}
}

public class UnitExBoardModel
{
	/// <summary>
	/// EXソウルボード・スロット番号(0オリジン）
	/// </summary>
	public enum Slot
	{
		/// <summary>
		/// Slots are zero-based, and Max (4) is both the slot count and the bound that every index
		/// check uses.
		/// </summary>
		Slot1 = 0,
		Slot2,
		Slot3,
		Slot4,
		Max,
	}

	public static int SlotNum
	{
		get
		{
			return (int)Slot.Max;
		}
	}

	/// <summary>
	/// スキル種類
	/// </summary>
	public enum SkillTarget
	{
		/// <summary>
		/// All is 0, matching the fs1Target value that HasPartySkill treats as a party skill.
		/// </summary>
		All,
		Own,
		Max,
	}
	
	/// <summary>
	/// スロットの保存
	/// </summary>
	ExBoardModel.Param[] exboards = new ExBoardModel.Param[(int)Slot.Max];

	/// <summary>
	/// ゲット
	/// </summary>
	public ExBoardModel.Param GetExBoard(int slot)
	{
		// An out-of-range slot, e.g. 4 or -1, returns null instead of throwing.
		if (slot < 0 || slot >= (int)Slot.Max) {
			return null;
		}
		return exboards[slot];
	}

	/// <summary>
	/// 設置
	/// </summary>
	public void SetExBoard(int slot, ExBoardModel.Param param)
	{
		if (slot < 0 || slot >= (int)Slot.Max) {
			return;
		}
		exboards[slot] = param;
	}

	public bool IsSetExBoard(int slot)
	{
		if (slot < 0 || slot >= (int)Slot.Max) {
			return false;
		}

		// A slot counts as set only when it holds a board whose UfId is above 0, so a placeholder
		// Param with ufId "0" is treated as empty.
		if (exboards[slot] != null && exboards[slot].UfId > 0) {
			return true;
		}
		return false;
	}
	public bool isNoSetExBoard()
	{
		var ret = true;
		for (int i = 0; i < (int)Slot.Max; i++) {
			if (IsSetExBoard(i)) {
				ret = false;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Checks whether any slot other than the given slot holds a board with the same fId. It tests
	/// only for null, not UfId, so a board with ufId "0" still matches.
	/// </summary>
	public bool isSetSameExBoard(int fId, int slot)
	{
		for (var i = 0; i < (int)Slot.Max; i++) {
			if (GetExBoard(i) != null && 
				GetExBoard(i).fId == fId &&
				i != slot) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 板ゲット
	/// </summary>
	public int GetTotalHp
	{
		// Sums addhp over set slots only; e.g. boards with 100 and 50 HP in two set slots and an
		// empty third slot give 150.
		get
		{
			var total = 0;
			for (int i = 0; i < (int)Slot.Max; i++) {
				if (IsSetExBoard(i)) {
					total += GetExBoard(i).addhp;
				}
			}
			return total;
		}
	}

	/// <summary>
	/// 板ゲット
	/// </summary>
	public int GetTotalSp
	{
		get
		{
			var total = 0;
			for (int i = 0; i < (int)Slot.Max; i++) {
				if (IsSetExBoard(i)) {
					total += GetExBoard(i).addsp;
				}
			}
			return total;
		}
	}

	/// <summary>
	/// 板ゲット
	/// </summary>
	public int GetTotalAtk
	{
		get
		{
			var total = 0;
			for (int i = 0; i < (int)Slot.Max; i++) {
				if (IsSetExBoard(i)) {
					total += GetExBoard(i).addatk;
				}
			}
			return total;
		}
	}

	/// <summary>
	/// 板ゲット
	/// </summary>
	public int GetTotalDef
	{
		get
		{
			var total = 0;
			for (int i = 0; i < (int)Slot.Max; i++) {
				if (IsSetExBoard(i)) {
					total += GetExBoard(i).adddef;
				}
			}
			return total;
		}
	}

	/// <summary>
	/// 板ゲット
	/// </summary>
	public int GetTotalHit
	{
		get
		{
			var total = 0;
			for (int i = 0; i < (int)Slot.Max; i++) {
				if (IsSetExBoard(i)) {
					total += GetExBoard(i).addhit;
				}
			}
			return total;
		}
	}

	/// <summary>
	///  板
	/// </summary>
	public int GetTotalCost
	{
		get
		{
			var total = 0;
			for (int i = 0; i < (int)Slot.Max; i++) {
				if (IsSetExBoard(i)) {
					total += GetExBoard(i).cost;
				}
			}
			return total;
		}
	}

	/// <summary>
	/// Returns an empty list for a null model. Unlike the totals, slots are checked only for null,
	/// not with IsSetExBoard.
	/// </summary>
	public static List<PassiveSkill> GetExBoardPassiveSkillList(UnitExBoardModel exboard, int advancedJobLevel)
	{
		var retList = new List<PassiveSkill>();
		retList.Clear();
		
		if (exboard == null) {
			return retList;
		}
		
		for (int slot = 0; slot < (int)Slot.Max; slot++) {
			
			var exb = exboard.GetExBoard(slot);

			if (exb == null) {
				continue;
			}

			// A board whose fs1AdvancedJobLevel exceeds the given level is skipped, e.g. level 2
			// against a requirement of 3.
			if (advancedJobLevel < (int)exb.fs1AdvancedJobLevel) {
				continue;
			}
			
			var passive = exb.GetExBoardPassiveSkill();
			if (passive == null) {
				continue;
			}
			retList.Add(passive);
		}
		return retList;
	}

	public static List<PassiveSkill> GetExBoardPartyPassiveSkillList(UnitExBoardModel exboard, int advancedJobLevel)
	{
		var retList = new List<PassiveSkill>();
		retList.Clear();
		
		if (exboard == null) {
			return retList;
		}
		
		for (int slot = 0; slot < (int)Slot.Max; slot++) {
			
			var exb = exboard.GetExBoard(slot);
			if (exb == null) {
				continue;
			}
			
			// Besides the job level filter, only boards with target All (0) are kept; these are
			// the boards HasPartySkill accepts when they also have a positive fs1Id.
			if (exb.fs1Target != (int)SkillTarget.All) {
				continue;
			}
			
			if (advancedJobLevel < exb.fs1AdvancedJobLevel) {
				continue;
			}

			var passive = exb.GetExBoardPassiveSkill();
			if (passive == null) {
				continue;
			}
			retList.Add(passive);
		}
		return retList;
	}
}
